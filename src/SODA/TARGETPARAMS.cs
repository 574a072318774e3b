/*
 * Tracks each collection goal of a level as a pair of counters, the amount collected and the
 * target maximum, with one pair per target kind. Each add method changes a counter and computes
 * remaining as maximum minus current. While remaining is zero or more, it sends the
 * current/maximum pair to the TileMap singleton and the remaining count to that singleton's game
 * scene UI, keyed by a fixed string. Reaching the maximum exactly only writes a debug log line,
 * and no method returns anything. The offset variants can raise the maximum instead of the count.
 */
namespace SODA
{
    public class TARGETPARAMS
    {
        #region target info
        /// <summary>
        /// Each nX field holds the amount collected so far and nMaxX holds the goal; nothing here
        /// assigns them, so both start at zero until set from outside.
        /// </summary>
        public int nNet;
        public int nMaxNet;
        public int nNetTerrain;
        public int nMaxNetTerrain;
        public int nBear;
        public int nMaxBear;
        public int nElemBear;
        public int nMaxElemBear;
        public int nCocBlack;
        public int nMaxCocBlack;
        public int nCocWhite;
        public int nMaxCocWhite;
        public int nIce;
        public int nMaxIce;
        public int nCookie;
        public int nMaxCookie;
        public int nNut1;
        public int nMaxNut1;
        public int nNut2;
        public int nMaxNut2;
        public int nElemBird;
        public int nMaxElemBird;
        public int nElemMan;
        public int nMaxElemMan;
        #endregion

        #region add target information
        /// <summary>
        /// Adds exactly one per call, so a goal of N takes N calls before the completion log fires.
        /// </summary>
        public void addNet()
        {
            ++nNet;

            // Remaining goes negative once the count passes the maximum, e.g. max 3 and a fourth
            // call gives -1; from then on the UI stops being refreshed and keeps showing 0.
            int nRemain = nMaxNet - nNet;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("net", nNet, nMaxNet);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("net", nRemain);
            }
            // Equality only, so the log fires on the call that reaches the goal and not on later
            // calls.
            if (nNet == nMaxNet)
            {
                UnityEngine.Debug.Log("net Target completed");
            }
        }

        /// <summary>
        /// A positive offset counts progress, while zero or a negative offset grows the goal by its
        /// magnitude, because subtracting a negative adds.
        /// </summary>
        public void addNetTerrain( int nOffset )
        {
            if( nOffset > 0 )
            {
                nNetTerrain += nOffset;
            }
            else
            {
                // For example nMaxNetTerrain 4 with nOffset -2 becomes 6; with nOffset 0 nothing
                // changes but the UI is still refreshed.
                nMaxNetTerrain -= nOffset;
            }

            int nRemain = nMaxNetTerrain - nNetTerrain;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("netTerrain", nNetTerrain, nMaxNetTerrain);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("netTerrain", nRemain);
            }
            // A large positive offset can jump past the maximum, and then this equality never
            // holds and no completion log appears.
            if (nNetTerrain == nMaxNetTerrain)
            {
                UnityEngine.Debug.Log("netTerrain Target completed");
            }
        }

        public void addBear()
        {
            ++nBear;

            int nRemain = nMaxBear - nBear;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("bear", nBear, nMaxBear);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("bear", nRemain);
            }
            if (nBear == nMaxBear)
            {
                UnityEngine.Debug.Log("Bear Target completed");
            }
        }

        public void addElemBear()
        {
            ++nElemBear;

            int nRemain = nMaxElemBear - nElemBear;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("elemBear", nElemBear, nMaxElemBear);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("elemBear", nRemain);
            }
            if (nElemBear == nMaxElemBear)
            {
                UnityEngine.Debug.Log("ElemBear Target completed");
            }
        }

        /// <summary>
        /// Uses the same offset rule as addNetTerrain, applied to the black counter and reported
        /// under the key "blackcoc".
        /// </summary>
        public void addCocBlack( int nOffset )
        {
            if (nOffset > 0)
            {
                nCocBlack += nOffset;
            }
            else
            {
                // For example nMaxCocBlack 5 with nOffset -3 gives 8, so remaining also rises by
                // 3.
                nMaxCocBlack -= nOffset;
            }

            int nRemain = nMaxCocBlack - nCocBlack;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("blackcoc", nCocBlack, nMaxCocBlack);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("blackcoc", nRemain);
            }
            if (nCocBlack == nMaxCocBlack)
            {
                UnityEngine.Debug.Log("CocBlack Target completed");
            }
        }

        /// <summary>
        /// Uses the same offset rule for the white counter; its UI key is "coc".
        /// </summary>
        public void addCocWhite( int nOffset)
        {
            if (nOffset > 0)
            {
                nCocWhite += nOffset;
            }
            else
            {
                nMaxCocWhite -= nOffset;
            }

            int nRemain = nMaxCocWhite - nCocWhite;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("coc", nCocWhite, nMaxCocWhite);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("coc", nRemain);
            }
            if (nCocWhite == nMaxCocWhite)
            {
                UnityEngine.Debug.Log("CocWhite Target completed");
            }
        }

        /// <summary>
        /// Steps by one like addNet; if the maximum was left at zero, the first call gives
        /// remaining -1, so the UI is never updated for this target.
        /// </summary>
        public void addIce()
        {
            ++nIce;

            int nRemain = nMaxIce - nIce;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("ice", nIce, nMaxIce);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("ice", nRemain);
            }
            if (nIce == nMaxIce)
            {
                UnityEngine.Debug.Log("Ice Target completed");
            }
        }

        /// <summary>
        /// Nothing in this class resets the counters, so their values persist until code elsewhere
        /// assigns new ones.
        /// </summary>
        public void addCookie()
        {
            ++nCookie;

            int nRemain = nMaxCookie - nCookie;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("cookie", nCookie, nMaxCookie);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("cookie", nRemain);
            }
            if (nCookie == nMaxCookie)
            {
                UnityEngine.Debug.Log("Cookie Target completed");
            }
        }

        /// <summary>
        /// Nut1 and nut2 are separate goals, each with its own counter, maximum and UI key.
        /// </summary>
        public void addNut1()
        {
            ++nNut1;

            int nRemain = nMaxNut1 - nNut1;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("nut1", nNut1, nMaxNut1);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("nut1", nRemain);
            }
            if (nNut1 == nMaxNut1)
            {
                UnityEngine.Debug.Log("Nut1 Target completed");
            }
        }

        public void addNut2()
        {
            ++nNut2;

            int nRemain = nMaxNut2 - nNut2;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("nut2", nNut2, nMaxNut2);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("nut2", nRemain);
            }
            if (nNut2 == nMaxNut2)
            {
                UnityEngine.Debug.Log("Nut2 Target completed");
            }
        }

        public void addElemBird()
        {
            ++nElemBird;

            int nRemain = nMaxElemBird - nElemBird;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("elemBird", nElemBird, nMaxElemBird);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("elemBird", nRemain);
            }
            if (nElemBird == nMaxElemBird)
            {
                UnityEngine.Debug.Log("ElemBird Target completed");
            }
        }
        /// <summary>
        /// The UI update and the completion log are independent checks, so both run on the call
        /// that reaches the goal exactly.
        /// </summary>
        public void addElemMan()
        {
            ++nElemMan;

            int nRemain = nMaxElemMan - nElemMan;
            if (nRemain > -1)
            {
                TileMap.GetInstance().setCurCollectTargetNum("elemMan", nElemMan, nMaxElemMan);
                TileMap.GetInstance().m_GameSceneUI.SetRemainCount("elemMan", nRemain);
            }
            if (nElemMan == nMaxElemMan)
            {
                UnityEngine.Debug.Log("ElemMan Target completed");
            }
        }
        #endregion
    }
}
