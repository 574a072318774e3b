/*
 * Parses an effect string of the form name:i,j;name2:k. For each listed index it plays the prefab
 * of that name from prefabs/guideEffects at the local position of slot m_goElem[index]. Each
 * effect is parented to this object and destroyed after 2 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
public class GuidEffectScript : MonoBehaviour {

    /// <summary>
    /// Slots are addressed by index in the parameter string. Null slots are skipped.
    /// </summary>
    public GameObject[] m_goElem = new GameObject[16];
       
	

    /// <summary>
    /// Empty segments and empty indices are skipped, so a trailing ";" or "," is accepted. A
    /// segment without exactly one ":" stops parsing, and nothing plays because effects start only
    /// after the whole string is parsed. Example: "fx:0,2;" plays fx at slots 0 and 2. A repeated
    /// effect name makes Dictionary.Add throw, and a non-numeric index makes int.Parse throw.
    /// </summary>
    public void runAnimationEvent(string strParams)
    {
        Debug.Log(strParams);
        Dictionary<string, List<int >> dictInt = new Dictionary<string, List<int>>();
        string[] strArrayOne = strParams.Split(";"[0]);
        int nCountOne = strArrayOne.Length;
        for (int i = 0; i < nCountOne; i++)
        {
            string strValueOne = strArrayOne[i];
            if (strValueOne == string.Empty)
                continue;

            string[] strArrayTwo = strValueOne.Split(":"[0]);
            int nCountTwo = strArrayTwo.Length;
            if (nCountTwo != 2)
            {
                Debug.Log(strValueOne + "---error!!!----runAnimationEvent(string strParams)----");
                return;
            }
            string strEffect = strArrayTwo[0];
            Debug.Log(strEffect);
            string strIndexs = strArrayTwo[1];
            string[] strArrayThree = strIndexs.Split(","[0]);
            int nCountThree = strArrayThree.Length;
            List<int> listIndex = new List<int>();
            for (int j = 0; j < nCountThree; j++)
            {
                string strValeuIdex = strArrayThree[j];
                if(strValeuIdex==string.Empty)
                    continue;

                int nValueIndex = int.Parse(strValeuIdex);
                listIndex.Add(nValueIndex);
            }

            dictInt.Add(strEffect, listIndex);

        }//end for i 
        foreach (string strKey in dictInt.Keys)
        {
            List<int> listValue = dictInt[strKey];
            int nLenValue = listValue.Count;
            for (int j = 0; j < nLenValue; j++)
            {
                // An index at or beyond the array length throws. Only null slots are skipped.
                GameObject goTemp = m_goElem[listValue[j]];
                if (goTemp == null)
                    continue;
                playEffect(strKey, goTemp);
            }
        }
    }

    void playEffect(string strEffectName, GameObject posGO)
    {
        string strPrefabPath = "prefabs/guideEffects/" + strEffectName;

        Vector2 v2pos=posGO.transform.localPosition;
        ParticleEffectObj petc=ParticleEffectObj.playEffect(strPrefabPath,v2pos,transform);
        petc.delayDestroyEffect(2.0f);
        
    }

    public void setAnimationClipFlag()
    { }
    public void rePlayEffect()
    {
        Debug.Log("---rePlayEffect---");
    }



	
	
}
