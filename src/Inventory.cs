using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
    public int numItemSlots;
    public int selectedItem;
    public List<Image> itemImages = new List<Image>();
    public List<StackItem> items = new List<StackItem>();
    public Transform inventoryImageContainer;

    void Start()
    {
        // A prefab can't hold the scene's HUD, and LevelController adds its hidden inventory in code: take the HUD's.
        if (inventoryImageContainer == null) inventoryImageContainer = GameObject.Find("Inventory")?.transform;
        Reinitialize();
    }

    // Lays the items out again on the Images under inventoryImageContainer, one a child.
    public void Reinitialize()
    {
        itemImages = new List<Image>();
        if (inventoryImageContainer == null) return;
        for (int i = 0; i < inventoryImageContainer.childCount; i++)
        {
            var image = inventoryImageContainer.GetChild(i).GetComponent<Image>();
            if (image == null) continue;
            var item = items != null && i < items.Count ? items[i] : null;
            image.sprite = item != null ? item.icon : null;
            image.enabled = item != null;
            itemImages.Add(image);
        }
    }

    // The images are shared by both heroes; the leaving one lets go of them.
    public void RemoveSwipe()
    {
        itemImages.Clear();
    }
}
