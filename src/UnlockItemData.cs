/*
 * Drives an equipment unlock panel: for each required item id it fills a slot with the player's
 * count against the requirement, highlights met requirements, and toggles an unlock button or a
 * gem-purchase button. The arrays macGuffins, macGuffinCount, highlights and highlightGems are
 * read at the same index. UpdateUnlockInfo stores the equipment that the checks and payments work
 * on. CanUnlockWithGems also fills missingMacGuffinId, which the gem payment uses for its price.
 */
using UnityEngine;

public class UnlockItemData : MonoBehaviour
{
    public MacGuffinDescriptionData[] macGuffins;
    public tk2dTextMesh[] macGuffinCount;
    public tk2dSprite[] highlights;
    public tk2dSprite[] highlightGems;
    public GameObject unlock;
    public GameObject buyUnlock;
    public GameObject hintArrow;
    public tk2dFontData fontNormal;
    public tk2dFontData fontGolden;

    protected EquipmentData equipmentData;

    /// <summary>
    /// Written through the out parameter of CanUnlockWithGems; Awake resets it to 0.
    /// </summary>
    public int missingMacGuffinId;

    // Unity
    private void Awake() 
    {
        foreach (MacGuffinDescriptionData macguffin in macGuffins) {
            macguffin.gameObject.Hide();

        }

        missingMacGuffinId = 0;
    }

    public EquipmentData EquipementData { get { return equipmentData; } }

    public void UpdateUnlockInfo()
    {
        if (equipmentData == null)
        {
            Debug.LogWarning("Equipment Data is null"); 
            return;
        }
        UpdateUnlockInfo(equipmentData);
    }

    public void UpdateUnlockInfo(EquipmentData equipment)
    {
        equipmentData = equipment;

        // Indexes highlightGems by the length of highlights, so both arrays need at least that
        // many entries.
        for (int i = 0; i < highlights.Length; ++i) {
            highlights[i].gameObject.Hide();
            highlightGems[i].gameObject.Hide();
        }

        // Both checks run before the slots are filled; the gem check also refreshes
        // missingMacGuffinId.
        bool unlockable = CanUnlock();
        bool unlockableWithGems = CanUnlockWithGems();

        if (unlockable) {
            unlock.SetActive(true);
            buyUnlock.SetActive(false);
        } else if (unlockableWithGems) {
            buyUnlock.SetActive(true);
            unlock.SetActive(false);
        } else {
            unlock.SetActive(false);
            buyUnlock.SetActive(false);
        }

        int index = 0;
        // Slots follow the dictionary's enumeration order, and the slot arrays need at least as
        // many entries as there are required ids.
        foreach(int macGuffinId in equipment.unlock.Keys) {
            macGuffins[index].gameObject.Show();
            macGuffins[index].id = macGuffinId;
            macGuffins[index].UpdateMacGuffin();

            int currentCount = 0;
            // An id the player has never collected leaves the count at 0.
            MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out currentCount);
            int requiredCount = equipment.unlock[macGuffinId];
            macGuffinCount[index].text = currentCount.ToString() + "/" + requiredCount.ToString();
            macGuffinCount[index].Commit();
            if (currentCount >= equipmentData.unlock[macGuffinId])
            {
                highlights[index].gameObject.Show();
                highlightGems[index].gameObject.Hide();
                macGuffinCount[index].SetFont(fontGolden);
            }
            else if (currentCount == equipmentData.unlock[macGuffinId] - 1 && unlockableWithGems)
            {
                highlights[index].gameObject.Hide();
                highlightGems[index].gameObject.Show();
                macGuffinCount[index].SetFont(fontNormal);
            }
            else
            {
                highlights[index].gameObject.Hide();
                highlightGems[index].gameObject.Hide();
                macGuffinCount[index].SetFont(fontNormal);
            }
            index++;
        }

        // Slots the previous equipment used beyond this one's requirements are hidden, as in Awake.
        for (; index < macGuffins.Length; ++index) {
            macGuffins[index].gameObject.Hide();
        }
    }

    public bool CanUnlock() {
        if (equipmentData == null || equipmentData.IsUnlocked()) {
            return false;
        }

        return equipmentData.CanUnlock();
    }

    public bool CanUnlockWithGems() {
        if (equipmentData == null || equipmentData.IsUnlocked()) {
            return false;
        }

        return equipmentData.CanUnlockWithGems(out missingMacGuffinId);
    }

    public void PayUnlockCost(bool withGems)
    {
        if (!withGems)
        {
            PayUnlockCost();
            return;
        }

        if (!CanUnlockWithGems()) {
            return;
        }
        
        if (equipmentData != null)
        {
            // Each requirement is spent in full when met; when short, whatever the player holds is
            // spent instead.
            foreach(int macGuffinId in equipmentData.unlock.Keys) {
                int currentCount = 0;
                MainEngine.PlayerProgress.MacGuffins.TryGetValue(macGuffinId, out currentCount);
                if(currentCount >= equipmentData.unlock[macGuffinId]) {
                    MainEngine.PlayerProgress.SpendMacGuffin(macGuffinId, equipmentData.unlock[macGuffinId]);
                } else if (currentCount > 0) {
                    MainEngine.PlayerProgress.SpendMacGuffin(macGuffinId, currentCount);
                }
            }

            MacGuffinDescription macGuffin = MainEngine.MacGuffins.GetMacGuffin(missingMacGuffinId);
            // Only the id reported by CanUnlockWithGems is priced, using its tier as a one-based
            // index, so tier 1 reads entry 0.
            int gemCost = MainEngine.Prices.MacGuffins[macGuffin.tier - 1];
            MainEngine.CurrencyManager.SpendCurrency(CurrencyType.Premium, gemCost);
        }
    }


    public void PayUnlockCost()
    {
        // Does nothing unless every requirement is already met; then each full requirement is
        // spent.
        if (!CanUnlock()) {
            return;
        }
        
        if (equipmentData != null)
        {
            foreach(int macGuffinId in equipmentData.unlock.Keys) {
                MainEngine.PlayerProgress.SpendMacGuffin(macGuffinId, equipmentData.unlock[macGuffinId]);
            }
        }
    }
}
