using System.Collections.Generic;
using UnityEngine;
using SODA;

/// <summary>
/// The level targets, from the same level parameter file as LevelDropParamLoader.
/// </summary>
public class LevelTargetInfoLoader
{
    public const string TARGET_IMAGE_PATH = "sprites/blank";
    private static LevelTargetInfoLoader s_instance;

    public static LevelTargetInfoLoader getInstance()
    {
        if (s_instance == null)
        {
            s_instance = new LevelTargetInfoLoader();
        }
        return s_instance;
    }

    /// <summary>
    /// A new list of the level's targets, nothing collected yet.
    /// </summary>
    public List<TargetInfo> getTargetInfos(int levelId)
    {
        LevelParam param = LevelDropParamLoader.getInstance().getLevelParam(levelId);
        List<TargetInfo> targets = new List<TargetInfo>();
        for (int i = 0; i < param.listTargetKeys.Count; i++)
        {
            TargetInfo info = new TargetInfo();
            info.key = param.listTargetKeys[i];
            info.targetImagePath = TARGET_IMAGE_PATH;
            info.targetCount = param.listTargetCounts[i];
            info.collectCount = 0;
            targets.Add(info);
        }
        return targets;
    }

    /// <summary>
    /// Does the level have a goal that is a piece of the elem layer (birds, gingermen)?
    /// </summary>
    public bool hasElemLayerTarget(int levelId)
    {
        LevelParam param = LevelDropParamLoader.getInstance().getLevelParam(levelId);
        return param.listTargetKeys.Contains("elemBird") || param.listTargetKeys.Contains("elemMan");
    }
}
