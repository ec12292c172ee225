using UnityEngine;
using UnityEngine.UI;
using CyneVik;
using CyneVik.Utils;
using CyneVik.Labirinth;

[System.Serializable]
public class LevelData
{
    public GameObject prefab;
    // A time at or under each target earns a star.
    public float[] targetTimes = new float[3];
}

public class LevelManager : Singleton<LevelManager>
{
    public LevelData[] levelDatas;
    public Button[] selectLevelItems;

    GameObject currentLevel;

    public void LoadLevel()
    {
        LoadLevel(PlayerPrefsX.GetInt("selectedLevel"));
    }

    public void LoadLevel(int index)
    {
        ClearLevel();
        currentLevel = Instantiate(levelDatas[index].prefab);
        currentLevel.SetActive(true);
    }

    public void ClearLevel()
    {
        if (currentLevel)
            Destroy(currentLevel);
    }

    LevelData SelectedLevel()
    {
        return levelDatas[PlayerPrefsX.GetInt("selectedLevel")];
    }

    public int GetCountStarsByTime(float time)
    {
        int countStars = 0;
        foreach (float targetTime in SelectedLevel().targetTimes)
        {
            if (time <= targetTime)
                countStars++;
        }
        return countStars;
    }

    public string GetTargetStarText(int i)
    {
        return Utils.FormatTime(SelectedLevel().targetTimes[i], false);
    }

    public void SetCountStars(int level, int stars)
    {
        if (stars > PlayerPrefsX.GetInt("levelStars_" + level))
            PlayerPrefsX.SetInt("levelStars_" + level, stars);
    }

    public void UnlockLevel(int level)
    {
        PlayerPrefsX.SetBool("levelUnlocked_" + level, true);
    }

    bool IsUnlocked(int level)
    {
        return level == 0 || PlayerPrefsX.GetBool("levelUnlocked_" + level);
    }

    // Never past the last level, so after its finish the saved index stays on it.
    public void UnlockNextLevel(bool select)
    {
        int nextLevel = PlayerPrefsX.GetInt("selectedLevel") + 1;
        if (nextLevel >= levelDatas.Length)
            return;
        UnlockLevel(nextLevel);
        if (select)
            PlayerPrefsX.SetInt("selectedLevel", nextLevel);
    }

    public void UpdateSelectLevelItems()
    {
        for (int i = 0; i < selectLevelItems.Length; i++)
        {
            int level = i;
            selectLevelItems[i].interactable = IsUnlocked(i);
            selectLevelItems[i].gameObject.GetComponentInChildren<Text>().text = (i + 1) + " " + new string('*', PlayerPrefsX.GetInt("levelStars_" + i));
            selectLevelItems[i].onClick.RemoveAllListeners();
            selectLevelItems[i].onClick.AddListener(delegate
            {
                PlayerPrefsX.SetInt("selectedLevel", level);
                GameplayManager.Instance.OpenInGamePanel();
            });
        }
    }
}
