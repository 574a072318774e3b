/*
 * Keeps a static pool of preloaded effect instances, looked up by bare prefab name.
 * createEffectCache runs once: it loads each listed prefab from Resources, creates inactive copies
 * under one new parent and files them in m_dictCacheEffects. getCacheEffect hands out the first
 * entry under a key whose object is not marked used, and activates it and marks it used.
 * addCacheEffect files an extra object under a key, already marked used. An entry becomes free
 * again only when something clears its m_bUsed flag. The key "nut_collect" is never pooled, since
 * lookup and registration both return early on it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool entry holding one effect object; getCacheEffect reaches the object's m_bUsed flag and
/// m_effectGo through it.
/// </summary>
public class CACHEEFFECT  
{
	public ParticleEffectObj m_effectObj;
}

public class EffectCache : MonoBehaviour {

    /// <summary>
    /// Set before any prefab is loaded and never reset here, so every call to createEffectCache
    /// after the first returns at once.
    /// </summary>
    public static bool m_bInitedFlag = false;
    /// <summary>
    /// Parent of all pooled instances, created by createEffectCache under the transform it is
    /// given.
    /// </summary>
    public static GameObject m_objEffectCacheDir = null;

    /// <summary>
    /// Keys are bare prefab names without the Resources folder prefix. Each list is searched front
    /// to back, so earlier entries are reused first.
    /// </summary>
    public static Dictionary<string, List<CACHEEFFECT>> m_dictCacheEffects = new Dictionary<string, List<CACHEEFFECT>>();


    void Start()
    {

    }

    //---gaf effect begin ----
    public static void addCacheEffect(string strEffectKey,ParticleEffectObj effectObj)
    {
        // Returns before touching effectObj, so that object is neither flagged used nor stored.
        if (strEffectKey == "nut_collect")
        {//粒子特效，不缓存
            return;
        }

        // Flagged used at once because the caller already holds it; getCacheEffect skips it until
        // the flag is cleared.
        effectObj.m_bUsed = true;

        CACHEEFFECT effect = new CACHEEFFECT();
        effect.m_effectObj = effectObj;
        // Any key is accepted, including names that are not in createEffectCache's list. Adding
        // the same object twice gives two entries pointing at it. If this creates a list for one
        // of the listed names before createEffectCache runs, the later Dictionary.Add there throws
        // for that name.
        bool bIsFindEffectKey = m_dictCacheEffects.ContainsKey(strEffectKey);
        if (bIsFindEffectKey)
        {
            List<CACHEEFFECT> listEffect = m_dictCacheEffects[strEffectKey];
            listEffect.Add(effect);
        }
        else
        {
            List<CACHEEFFECT> listEffect = new List<CACHEEFFECT>();
            listEffect.Add(effect);
            m_dictCacheEffects.Add(strEffectKey, listEffect);
        }
    }

    //---是否带参数"startDelay"的PS特效（直接修改PS使之生效，这样可以避免stopemit之后，修改startDelay进入下次生效）
    public static bool isWorldTypePSEffect(string strEffectKey)
    {
        // Exact, case-sensitive match on four keys. getCacheEffect uses the answer to decide
        // whether to reset the particle system before handing an object out.
        if (strEffectKey == "target_collect_ice"
            || strEffectKey == "target_collect_blackcoc"
            || strEffectKey == "target_collect_whitecoc"
            || strEffectKey == "target_collect_bubblegum")
        {
            return true;
        }
        return false;
    }

    //----得到特效-----
    public static ParticleEffectObj getCacheEffect(string strEffectKey)
    {
        if (strEffectKey == "nut_collect")
        {//粒子特效，不缓存
            return null;
        }
        //-----查找缓存-------
        bool bIsFindEffectKey = m_dictCacheEffects.ContainsKey(strEffectKey);
        // Unknown keys give null, and so does every key before createEffectCache has run.
        if (!bIsFindEffectKey)
        {
            return null;
        }
        List<CACHEEFFECT>listCacheEffect = m_dictCacheEffects[strEffectKey];
        int iLen = listCacheEffect.Count;
        // Linear scan returning the first free entry. With entries 0 to 2 in use and entry 3 free,
        // entry 3 is activated and returned.
        for (int i = 0; i < iLen; i++)
        {
            CACHEEFFECT effect = listCacheEffect[i];
            // A destroyed component compares equal to null in Unity. Such entries are logged and
            // skipped on every lookup but stay in the list.
            if (effect.m_effectObj == null)
            {
                Debug.Log("---effect.m_effectObj == null---strEffectKey: " + strEffectKey);
                continue;
            }
            if (effect.m_effectObj.m_bUsed)
            {//正在使用中
                continue;               
            }
            bool bIsWorldTypePSEffect = isWorldTypePSEffect(strEffectKey);
            if (bIsWorldTypePSEffect)
            {//---重置startDelay--
                // The instance must have a direct child named "Particle System" that carries a
                // ParticleSystem; otherwise Transform.Find returns null and the chained call
                // throws.
                ParticleSystem ps = effect.m_effectObj.m_effectGo.transform.Find("Particle System").gameObject.GetComponent<ParticleSystem>();
                // Clear removes particles left from the previous use, and the 0.05 s start delay
                // then applies to the next play.
                ps.Clear();
                ps.startDelay = 0.05f;
            }
            //---Set used---
            effect.m_effectObj.m_effectGo.SetActive(true);
            effect.m_effectObj.m_bUsed = true;
            return effect.m_effectObj;
        }
        // Also reached when every instance is in use. A key starts with 15 instances, or 1 for the
        // single-instance keys; ParticleEffectObj.Show adds one with addCacheEffect then.
        return null;
    }

    
    //----create all effect cache-----
    public static void createEffectCache(Transform parent)
    {
        if (m_bInitedFlag)
        {//---------already create--------
            return;
        }

        m_bInitedFlag = true;
        //---------create-----------------
        string[] arrEffectPrefabNmae= {
                                         "save_elembear",
                                         "bomb_02",
                                         "5plus5crush",
                                         "5crush",
                                         "4crush_H",
                                         "4crush_V",    
                                         "4crush_HV",
                                         "fish_crush",
                                         "5_swap",
                                         "4plusT_crush",
                                         "purple_jelly_grow",
                                         "chocolate1_jelly_grow",
                                         "chocolate2_jelly_grow",
                                         "gridmeshTerrain_left",
                                         "gridmeshTerrain_right",
                                         "gridmeshTerrain_up",
                                         "gridmeshTerrain_down",
                                         "combine_special_element",
                                         "bee_flying_gre",
                                         "bee_flying_blue",
                                         "bee_flying_yel",
                                         "bee_flying_orange",
                                         "bee_flying_pur",
                                         "bee_flying_red",
                                         "bee_flying_gre_4",
                                         "bee_flying_blue_4",
                                         "bee_flying_yel_4",
                                         "bee_flying_orange_4",
                                         "bee_flying_pur_4",
                                         "bee_flying_red_4",
                                         "bee_flying_gre_T",
                                         "bee_flying_blue_T",
                                         "bee_flying_yel_T",
                                         "bee_flying_orange_T",
                                         "bee_flying_pur_T",
                                         "bee_flying_red_T",
                                         "bomb_01",
                                         "cookiebox_1_crush",
                                         "cookiebox_2_crush",
                                         "cookiebox_35_crush",
                                         "cookiebox_4_crush",
                                         "trans4_crush",
                                         "trans1235_crush",
                                         "purplejelly_crush",
                                         "chocolatejelly_crush",
                                         "ice_crush",
                                         "iron_crush",
                                         "bubblegum_crush",
                                         "gre_crush",
                                         "blue_crush",
                                         "yel_crush",
                                         "orange_crush",
                                         "pur_crush",
                                         "red_crush",
                                         "5_swap_boom",
                                         "fishtarget",
                                         "flash_bg",
                                         "movesToProp",
                                         "target_collect_ice",
                                         "target_collect_blackcoc",
                                         "target_collect_whitecoc",
                                         "target_collect_bubblegum",
                                         "hit_ui_target",
                                         "pop_cookiecrush",
                                         "pop_great",
                                         "pop_perfect",
                                         "pop_super",
                                         "pop_nomatches",
                                         "saverabbit12",             
                                         "saverabbit24",             
                                         "saverabbit36",
                                     };

        //----create dir---------
        m_objEffectCacheDir = new GameObject();
        // The cache parent sits under the given transform, so destroying that transform also
        // destroys every pooled instance.
        m_objEffectCacheDir.transform.parent = parent;        
        m_objEffectCacheDir.name = "effectCacheDir";

        int iLen = arrEffectPrefabNmae.Length;
        for (int i = 0; i < iLen; i++)
        {
            // Dictionary.Add at the end of each pass throws if a name repeats in this list or is
            // already registered, so the names here must stay unique.
            string strEffectKey = arrEffectPrefabNmae[i];
            // Only the load path carries the folder prefix; the dictionary key stays the bare
            // name.
            strEffectKey = "prefabs/effects/" +strEffectKey;
            // Resources.Load returns null when no GameObject asset exists at the path.
            GameObject effectPrefab = (GameObject)Resources.Load(strEffectKey, typeof(GameObject));

            List<CACHEEFFECT> listEffect = new List<CACHEEFFECT>();
            // 15 instances per effect to start with; more join through addCacheEffect when all are
            // out at once.
            for (int j = 0; j < 15; j++)
            {                
                CACHEEFFECT cacheObj = new CACHEEFFECT();  
                ParticleEffectObj effectObj = null; 
                Vector3 position = new Vector3(0,0,0);
                // A missing prefab breaks out at j = 0. The key is still stored, with an empty
                // list, so getCacheEffect returns null for it.
                if (effectPrefab == null)
                {
                    Debug.Log("--createEffectCache--error--effectKey: " + arrEffectPrefabNmae[i] + "   indexJ: " + j);
                    break;
                }               

                // Spawned at the origin. SetParent with worldPositionStays false then keeps that
                // as the local position under the cache parent.
                GameObject effectObjInstance = (GameObject)GameObject.Instantiate(effectPrefab, position, Quaternion.identity);
                effectObjInstance.transform.SetParent(m_objEffectCacheDir.transform, false);

                // Each instance gets a new ParticleEffectObj here, and its m_effectGo points back
                // at the instance.
                effectObj = effectObjInstance.AddComponent<ParticleEffectObj>();
                //----param-----
                effectObj.m_bNoNeedUpdateEffect = true; // 此时还用于缓存，不要play
                effectObj.m_effectGo = effectObjInstance;
                // Compared against the bare name, not the prefixed load path.
                if (arrEffectPrefabNmae[i] == "bomb_02" || arrEffectPrefabNmae[i] == "5_swap")
                {//这两个特效需要update，控制是否消失
                    effectObj.m_bNoNeedUpdateEffect = false;
                }

                
                //----set not active----
                effectObjInstance.SetActive(false);

                cacheObj.m_effectObj = effectObj;
                listEffect.Add(cacheObj);

                //----all pop effect is same, only cache one--
                if (arrEffectPrefabNmae[i] == "5plus5crush"
                    || arrEffectPrefabNmae[i] == "pop_cookiecrush"
                    || arrEffectPrefabNmae[i] == "pop_great"
                    || arrEffectPrefabNmae[i] == "pop_perfect"
                    || arrEffectPrefabNmae[i] == "pop_super"
                    || arrEffectPrefabNmae[i] == "pop_nomatches"
                )
                {
                    // These keys start with a single instance. Besides the pop effects,
                    // 5plus5crush also starts this way.
                    break;
                }
            }
            
            //---save to dict-----
            m_dictCacheEffects.Add(arrEffectPrefabNmae[i], listEffect);
        }
    }
    //---gaf effect end----    
}
