using System.Collections.Generic;
using UnityEngine;
using SODA;

/// <summary>
/// The per-level parameters, read once from Resources "levels/levelparams" (a JSON object
/// whose listLevels holds one LevelParam per shipped level).
/// </summary>
[System.Serializable]
public class LevelDropParamLoader
{
    public const string PARAMS_PATH = "levels/levelparams";
    private static LevelDropParamLoader s_instance;

    public List<LevelParam> listLevels = new List<LevelParam>();

    public static LevelDropParamLoader getInstance()
    {
        if (s_instance == null)
        {
            TextAsset text = Resources.Load<TextAsset>(PARAMS_PATH);
            s_instance = JsonUtility.FromJson<LevelDropParamLoader>(text.text);
        }
        return s_instance;
    }

    /// <summary>
    /// Throws for a level that is not shipped.
    /// </summary>
    public LevelParam getLevelParam(int level)
    {
        foreach (LevelParam param in listLevels)
        {
            if (param.nLevelID == level)
            {
                return param;
            }
        }
        throw new KeyNotFoundException("no parameters for level " + level);
    }

    /// <summary>
    /// The score-bar fraction, 0..1, at which star 1, 2 or 3 is won.
    /// </summary>
    public float getCurLevelStarsPercent(int level, int star)
    {
        return getLevelParam(level).listStars[star - 1];
    }
}
