using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class HealthBar : MonoBehaviour
{
    // playerIcons[0] is the icon shown at the start; each switch shows the next.
    public Sprite[] playerIcons = new Sprite[0];
    public bool isPlayer;
    public Image icon;
    int current;

    public void SwitchPlayerIcons()
    {
        current = (current + 1) % playerIcons.Length;
        icon.sprite = playerIcons[current];
    }

    // A hero's bar with its own Slider shows this client's hero's health.
    void Update()
    {
        var slider = GetComponent<Slider>();
        if (!isPlayer || slider == null) return;
        foreach (var hero in GameObject.FindGameObjectsWithTag("Player"))
        {
            var view = hero.GetComponent<PhotonView>();
            var hs = hero.GetComponent<HealthSystem>();
            if ((view == null || view.IsMine) && hs != null) slider.value = (float)hs.CurrentHp / hs.MaxHp;
        }
    }
}
