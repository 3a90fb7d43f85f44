using UnityEngine;

// What both pickups share: they wait for the current hero to come within reach, then give it something and go.
public abstract class Pickup : MonoBehaviour
{
    public float reach = 1f;
    GameObject hero;

    void Start()
    {
        Initialize();
    }

    // The current hero: not dead and not the one leaving in a switch.
    public void Initialize()
    {
        hero = null;
        foreach (var go in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (!go.GetComponent<PlayerCombat>().isDead && go.GetComponent<UnitState>().currentState != UNITSTATE.SWITCHING) hero = go;
        }
    }

    void Update()
    {
        if (hero == null || Vector3.Distance(hero.transform.position, transform.position) > reach) return;
        Give(hero);
        Destroy(gameObject);
    }

    protected abstract void Give(GameObject hero);
}
