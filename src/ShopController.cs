/*
 * Builds and runs a three-tab cosmetics shop for balls, hoops and nets. Init must run first: for
 * each prefab in the three lists it creates a button under the tab's first child, places the
 * buttons in a three-column grid, puts a scaled preview copy of the prefab inside each one, and
 * then calls RefreshShop. RefreshShop and the click handler identify items only by button name,
 * which equals the prefab name and is also the Storage key for the item's unlock flag. A click
 * either selects an unlocked item through Apply, which saves the choice and notifies
 * GameController, or records a locked item as tryCandidate and opens the locked-item info panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class ShopController : MonoBehaviour 
{
    /// <summary>
    /// Source prefabs for each tab; each prefab's name is used as its button name and as the
    /// Storage key read by GetBool.
    /// </summary>
    public List<GameObject> balls;
    public List<GameObject> hoops;
    public List<GameObject> nets;

    public GameObject ballsTab;
    public GameObject hoopsTab;
    public GameObject netsTab;

    public GameObject shopButtonPrefab;

    /// <summary>
    /// The prefab last chosen through Apply, or null if the id given to Apply matched no prefab.
    /// </summary>
    [HideInInspector] public GameObject selectedBall;
    [HideInInspector] public GameObject selectedHoop;
    [HideInInspector] public GameObject selectedNet;

    /// <summary>
    /// The locked prefab and its type, set when a locked button is clicked.
    /// </summary>
    [HideInInspector] public GameObject tryCandidate;
    [HideInInspector] public ItemType tryCandidateType;
    public TryAttemptState tryState;

    /// <summary>
    /// The highlighted button in each tab, set by RefreshShop from the saved id and replaced on
    /// each successful selection.
    /// </summary>
    GameObject selectedButton;
    GameObject selectedButtonHoop;
    GameObject selectedButtonNet;

    public Color selectedColor;
    public Color defaultColor;
    public Color itemLockedColor;

    public void Init()
    {
        // Y position of the first grid row; each later row sits 170 units lower.
        int start = -130;

        for (int i = 0; i < balls.Count; i++)
        {
            GameObject button = Instantiate(shopButtonPrefab);

            GameObject shopItem = Instantiate(balls[i]);
            // The preview must not simulate, so BallController is disabled and the physics
            // components are removed; Unity applies Destroy at the end of the frame.
            shopItem.GetComponent<BallController>().enabled = false;
            Destroy(shopItem.GetComponent<Rigidbody>());
            Destroy(shopItem.GetComponent<SphereCollider>());
            shopItem.GetComponent<MeshRenderer>().receiveShadows = false;
			shopItem.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            button.name = balls[i].name;
            button.transform.SetParent(ballsTab.transform.GetChild(0));
            // Buttons fill three columns at x -170, 0 and 170; for example, i = 4 gives column 1
            // and row 1, so the position is (0, -300, 160).
            button.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-170 + 170 * (i % 3), start - 170 * (i / 3), 160);
            // button is declared inside the loop body, so each listener captures its own button
            // rather than the last one created.
            button.GetComponent<CustomButtonScript>().onClick.AddListener(delegate { ClickedOnItem(button, ItemType.BALL); });
            button.GetComponent<RectTransform>().localScale = Vector3.one;
            button.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);

            shopItem.transform.parent = button.transform;
            // The scale, offset and rotation differ per type so that each model fits its button;
            // balls use their prefab's idleRotation.
            shopItem.transform.localScale = Vector3.one * 141;
            shopItem.transform.localPosition = Vector3.zero;
            shopItem.transform.localRotation = Quaternion.Euler(balls[i].GetComponent<BallController>().idleRotation);
        }

        for (int i = 0; i < hoops.Count; i++)
        {
            GameObject button = Instantiate(shopButtonPrefab);

            GameObject shopItem = Instantiate(hoops[i]);

            button.name = hoops[i].name;
            button.transform.SetParent(hoopsTab.transform.GetChild(0));
            button.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-170 + 170 * (i % 3), start - 170 * (i / 3), 160);
            button.GetComponent<CustomButtonScript>().onClick.AddListener(delegate { ClickedOnItem(button, ItemType.HOOP); });
            button.GetComponent<RectTransform>().localScale = Vector3.one;
            button.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);

            shopItem.transform.parent = button.transform;
            shopItem.transform.localScale = Vector3.one * 65;
            shopItem.transform.localPosition = new Vector3(0, 0, -60);
            shopItem.transform.localRotation = Quaternion.Euler(new Vector3(-25, 0, 0));
        }

        for (int i = 0; i < nets.Count; i++)
        {
            GameObject button = Instantiate(shopButtonPrefab);

            GameObject shopItem = Instantiate(nets[i]);

            button.name = nets[i].name;
            button.transform.SetParent(netsTab.transform.GetChild(0));
            button.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-170 + 170 * (i % 3), start - 170 * (i / 3), 160);
            button.GetComponent<CustomButtonScript>().onClick.AddListener(delegate { ClickedOnItem(button, ItemType.NET); });
            button.GetComponent<RectTransform>().localScale = Vector3.one;
            button.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);

            shopItem.transform.parent = button.transform;
            shopItem.transform.localScale = Vector3.one * 50;
            shopItem.transform.localPosition = new Vector3(0, -10, -60);
            shopItem.transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
        }

        RefreshShop();
    }

    /// <summary>
    /// Recolours every preview to show its lock state and highlights the saved selection; each
    /// button is reset first, so this can run again after unlocks.
    /// </summary>
    public void RefreshShop()
    {
        foreach (Transform child in ballsTab.transform.GetChild(0))
        {
            string id = child.gameObject.name;

            // The first child of the button is taken as the preview model; .material gives this
            // renderer its own instance, so edits never reach the prefab's sharedMaterial that is
            // read on the next line.
            Material viewMat = child.GetChild(0).gameObject.GetComponent<MeshRenderer>().material;
            Material itemMat = GetItemPrefabById(id, ItemType.BALL).GetComponent<MeshRenderer>().sharedMaterial;
            // Unlocked items copy the prefab's shader and colour; locked items switch to the
            // Diffuse shader tinted by itemLockedColor, multiplied by the item's colour when it
            // has one.
            if (Storage.GetBool(id))
            {
                viewMat.shader = itemMat.shader;
                viewMat.color = itemMat.HasProperty("_Color") ? itemMat.color : Color.white;
            }
            else
            {
                viewMat.shader = Shader.Find("Legacy Shaders/Diffuse");
                viewMat.color = itemMat.HasProperty("_Color") ? itemLockedColor * itemMat.color : itemLockedColor;
            }

            // Buttons go back to defaultColor before the match check, so only the button whose
            // name equals the saved id is highlighted; if no button matches, the previous
            // selectedButton reference is kept.
            child.gameObject.GetComponent<Image>().color = defaultColor;

            if (child.gameObject.name.Equals(Storage.ball)) 
            {
                selectedButton = child.gameObject;
                selectedButton.GetComponent<Image>().color = selectedColor;
            }
        }

        foreach (Transform child in hoopsTab.transform.GetChild(0))
        {
            string id = child.gameObject.name;

            Material viewMat = child.GetChild(0).gameObject.GetComponent<MeshRenderer>().material;
            Material itemMat = GetItemPrefabById(id, ItemType.HOOP).GetComponent<MeshRenderer>().sharedMaterial;
            if (Storage.GetBool(id))
            {
                viewMat.shader = itemMat.shader;
                // Unlike balls, an unlocked hoop with no _Color keeps its current view colour
                // instead of being set to white.
                if (itemMat.HasProperty("_Color"))
                {
                    viewMat.color = itemMat.color;
                }
            }
            else
            {
                viewMat.shader = Shader.Find("Legacy Shaders/Diffuse");
                viewMat.color = itemMat.HasProperty("_Color") ? itemLockedColor * itemMat.color : itemLockedColor;
            }

            child.gameObject.GetComponent<Image>().color = defaultColor;

            if (child.gameObject.name.Equals(Storage.hoop))
            {
                selectedButtonHoop = child.gameObject;
                selectedButtonHoop.GetComponent<Image>().color = selectedColor;
            }
        }

        foreach (Transform child in netsTab.transform.GetChild(0))
        {
            string id = child.gameObject.name;

            Material viewMat = child.GetChild(0).gameObject.GetComponent<MeshRenderer>().material;
            Material itemMat = GetItemPrefabById(id, ItemType.NET).GetComponent<MeshRenderer>().sharedMaterial;
            // Nets are coloured through _TintColor under a particle shader rather than through
            // _Color.
            if (Storage.GetBool(id))
            {
                viewMat.shader = itemMat.shader;
                viewMat.SetColor("_TintColor", itemMat.GetColor("_TintColor"));
            }
            else
            {
                viewMat.shader = Shader.Find("Particles/Alpha Blended");
                viewMat.SetColor("_TintColor", itemLockedColor);
            }

            child.gameObject.GetComponent<Image>().color = defaultColor;

            if (child.gameObject.name.Equals(Storage.net))
            {
                selectedButtonNet = child.gameObject;
                selectedButtonNet.GetComponent<Image>().color = selectedColor;
            }
        }
    }

    /// <summary>
    /// Clicking the current selection again returns to the menu, clicking another unlocked item
    /// selects it, and clicking a locked item opens the locked-item info.
    /// </summary>
    private void ClickedOnItem(GameObject button, ItemType type)
    {
        // Starts with the ball selection and replaces it for hoops or nets.
        GameObject selected = selectedButton;
        if (type == ItemType.HOOP)
        {
            selected = selectedButtonHoop;
        }
        if (type == ItemType.NET)
        {
            selected = selectedButtonNet;
        }

        bool alreadySelected = selected.name.Equals(button.name);

        if (!alreadySelected)
        {
            bool isUnlocked = Storage.GetBool(button.name);
            if (isUnlocked)
            {
                // Removes the highlight from the old button before the reference is swapped and
                // the new button is highlighted.
                selected.GetComponent<Image>().color = defaultColor;
                if (type == ItemType.BALL)
                {
                    selectedButton = button;
                }
                else if (type == ItemType.HOOP)
                {
                    selectedButtonHoop = button;
                }
                else if (type == ItemType.NET)
                {
                    selectedButtonNet = button;
                }
                Apply(button.name, type);
                button.GetComponent<Image>().color = selectedColor;
            }
            else
            {
                // Stores the locked prefab and its type before the info panel opens.
                tryCandidate = GetItemPrefabById(button.name, type);
                tryCandidateType = type;
                GameController.instance.UI.OpenInfo(UIController.InfoType.LOCKED_ITEM);
            }
        }
        else
        {
            GameController.instance.UI.ShopToMenu();
        }
    }

    /// <summary>
    /// Looks up the prefab for id, stores it as the selection, and calls GameController only if a
    /// prefab was found; the id is saved either way, and because Storage.Save(string) refetches,
    /// Storage.ball, hoop and net change at once.
    /// </summary>
    public void Apply(string id, ItemType type)
    {
        GameObject itemPrefab = GetItemPrefabById(id, type);

        if (type == ItemType.BALL)
        {
            selectedBall = itemPrefab;
            if (selectedBall)
            {
                GameController.instance.ApplyBall();
            }
            Storage.Save("ball", id);
        }
        else if (type == ItemType.HOOP)
        {
            selectedHoop = itemPrefab;
            if (selectedHoop)
            {
                GameController.instance.ApplyHoop();
            }
            Storage.Save("hoop", id);
        }
        else if (type == ItemType.NET)
        {
            selectedNet = itemPrefab;
            if (selectedNet)
            {
                GameController.instance.ApplyNet();
            }
            Storage.Save("net", id);
        }
    }

    /// <summary>
    /// Searches the list for the given type by prefab name; returns null when no prefab matches.
    /// </summary>
    GameObject GetItemPrefabById(string id, ItemType type)
    {
        if (type == ItemType.BALL)
        {
            foreach (GameObject item in balls)
            {
                if (item.name.Equals(id))
                {
                    return item;
                }
            }
        }
        if (type == ItemType.HOOP)
        {
            foreach (GameObject item in hoops)
            {
                if (item.name.Equals(id))
                {
                    return item;
                }
            }
        }
        if (type == ItemType.NET)
        {
            foreach (GameObject item in nets)
            {
                if (item.name.Equals(id))
                {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true as soon as one item of the type has an unlock flag that is not 1 in Storage.
    /// </summary>
    public bool HasAvailableLocked (ItemType type)
    {
        if (type == ItemType.BALL)
        {
            foreach (GameObject item in balls)
            {
                if (!Storage.GetBool(item.name))
                {
                    return true;
                }
            }
        }
        if (type == ItemType.HOOP)
        {
            foreach (GameObject item in hoops)
            {
                if (!Storage.GetBool(item.name))
                {
                    return true;
                }
            }
        }
        if (type == ItemType.NET)
        {
            foreach (GameObject item in nets)
            {
                if (!Storage.GetBool(item.name))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gathers all locked items of the type and picks one at random; integer Random.Range excludes
    /// its upper bound, so the index falls in 0..Count-1. Returns null when nothing is locked.
    /// </summary>
    public GameObject GetRandomLocked(ItemType type)
    {
        List<GameObject> candidates = new List<GameObject>();

        if (type == ItemType.BALL)
        {
            foreach (GameObject item in balls)
            {
                if (!Storage.GetBool(item.name))
                {
                    candidates.Add(item);
                }
            }
        }
        if (type == ItemType.HOOP)
        {
            foreach (GameObject item in hoops)
            {
                if (!Storage.GetBool(item.name))
                {
                    candidates.Add(item);
                }
            }
        }
        if (type == ItemType.NET)
        {
            foreach (GameObject item in nets)
            {
                if (!Storage.GetBool(item.name))
                {
                    candidates.Add(item);
                }
            }
        }

        return candidates.Count > 0 ? candidates[Random.Range(0, candidates.Count)] : null;
    }

    /// <summary>
    /// Fraction of the non-default items that are unlocked, counted across all three lists.
    /// </summary>
    public float GetUnlockedPercent()
    {
        int total = balls.Count + hoops.Count + nets.Count;
        int unlocked = 0;
        int defaultItems = 4;

        foreach (GameObject item in balls)
        {
            if (Storage.GetBool(item.name))
            {
                unlocked++;
            }
        }
        foreach (GameObject item in hoops)
        {
            if (Storage.GetBool(item.name))
            {
                unlocked++;
            }
        }
        foreach (GameObject item in nets)
        {
            if (Storage.GetBool(item.name))
            {
                unlocked++;
            }
        }

        // The four default items are taken off both counts; for example, with 20 items and 7
        // unlocked, (7 - 4) / (20 - 4) = 0.1875. Multiplying by 1f makes the division
        // floating-point.
        return 1f * (unlocked - defaultItems) / (total - defaultItems);
    }


    public enum ItemType
    {
        BALL,
        HOOP,
        NET
    }

    public enum TryAttemptState
    {
        NONE,
        STARTED,
        FINISHED
    }
}
