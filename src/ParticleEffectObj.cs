using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SODA;

/// <summary>
/// One shown effect, also the unit of EffectCache's pool. CreateAndShow takes a free instance of
/// the effect type's prefab from the pool (or makes one and adds it to the pool when none is
/// free) and shows it at the spot; delayRemoveEffect hands it back to the pool after the delay.
/// "bomb_02" and "5_swap" (m_bNoNeedUpdateEffect false) end themselves in Update.
/// </summary>
public class ParticleEffectObj : MonoBehaviour {
	public bool m_bUsed;
	public GameObject m_effectGo;
	public bool m_bNoNeedUpdateEffect;

	// Tile colours elem1..elem6 as the colour names of the effect prefabs.
	private static readonly string[] ELEM_COLOURS = { "red", "orange", "yel", "gre", "blue", "pur" };
	// The break effects of the blockers (by the level a hit takes off) and of the colour bomb.
	private static readonly Dictionary<string, string> CRUSH_NAMES = new Dictionary<string, string> {
		{ "ice1", "ice_crush" }, { "ice2", "ice_crush" }, { "ice3", "ice_crush" },
		{ "cookie1", "cookiebox_1_crush" }, { "cookie2", "cookiebox_2_crush" }, { "cookie3", "cookiebox_35_crush" },
		{ "cookie4", "cookiebox_4_crush" }, { "cookie5", "cookiebox_35_crush" },
		{ "trans1", "trans1235_crush" }, { "trans2", "trans1235_crush" }, { "trans3", "trans1235_crush" },
		{ "trans4", "trans4_crush" }, { "trans5", "trans1235_crush" },
		{ "coc1", "chocolatejelly_crush" }, { "coc2", "chocolatejelly_crush" }, { "blackcoc", "purplejelly_crush" },
		{ "net", "iron_crush" }, { "netTerrain", "bubblegum_crush" }, { "elem_5", "5crush" } };

	private float m_fShowTime = 0f;
	private float m_fShowLife = 1f;

	/// <summary>
	/// The pool name (prefabs/effects/<name>) of an effect type; the colour of the tile, if any,
	/// picks among the coloured ones, and a blocker or the colour bomb breaks with its own.
	/// </summary>
	public static string getEffectName (enumParticleEffectType type, Tile tile) {
		string colour = ELEM_COLOURS[3];
		string crush = null;
		if (tile != null && tile.m_strTag != null) {
			CRUSH_NAMES.TryGetValue(tile.m_strTag, out crush);
			for (int i = 0; i < ELEM_COLOURS.Length; i++) {
				if (tile.m_strTag.StartsWith("elem" + (i + 1))) {
					colour = ELEM_COLOURS[i];
				}
			}
		}
		switch (type) {
			case enumParticleEffectType.EnumPSEffectType_BOMBT1: return "bomb_01";
			case enumParticleEffectType.EnumPSEffectType_BOMBT2: return "bomb_02";
			case enumParticleEffectType.EnumPSEffectType_CreateProp: return "combine_special_element";
			case enumParticleEffectType.EnumPSEffectType_DelElem: return crush ?? colour + "_crush";
			case enumParticleEffectType.EnumPSEffectType_FLASHBG: return "flash_bg";
			case enumParticleEffectType.EnumPSEffectType_EFFECT4H: return "4crush_H";
			case enumParticleEffectType.EnumPSEffectType_EFFECT4V: return "4crush_V";
			case enumParticleEffectType.EnumPSEffectType_EFFECT4HV: return "4crush_HV";
			case enumParticleEffectType.EnumPSEffectType_EFFECT4HV_T: return "4plusT_crush";
			case enumParticleEffectType.EnumPSEffectType_EFFECTSWAPTWO5: return "5plus5crush";
			case enumParticleEffectType.EnumPSEffectType_FISHFLY: return "bee_flying_" + colour;
			case enumParticleEffectType.EnumPSEffectType_FISHFLY_HV: return "bee_flying_" + colour + "_4";
			case enumParticleEffectType.EnumPSEffectType_FISHFLY_T: return "bee_flying_" + colour + "_T";
			case enumParticleEffectType.EnumPSEffectType_FISH_PRECRUSH: return "fish_crush";
			case enumParticleEffectType.EnumPSEffectType_FishSel: return "fishtarget";
			case enumParticleEffectType.EnumPSEffectType_GROWBLACKCOC: return "purple_jelly_grow";
			case enumParticleEffectType.EnumPSEffectType_GROWWHITECOC1: return "chocolate1_jelly_grow";
			case enumParticleEffectType.EnumPSEffectType_GROWWHITECOC2: return "chocolate2_jelly_grow";
			case enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_L: return "gridmeshTerrain_left";
			case enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_R: return "gridmeshTerrain_right";
			case enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_B: return "gridmeshTerrain_down";
			case enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_T: return "gridmeshTerrain_up";
			case enumParticleEffectType.EnumPSEffectType_MOVESTOPROP: return "movesToProp";
			case enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY: return "5_swap";
		}
		return type.ToString();
	}

	public static ParticleEffectObj CreateAndShow (Tile tile, enumParticleEffectType type) {
		return Show(getEffectName(type, tile), tile.transform.position);
	}

	public static ParticleEffectObj CreateAndShow (Vector2 pos, enumParticleEffectType type) {
		return Show(getEffectName(type, null), pos);
	}

	/// <summary>
	/// Shows the effect prefabs/effects/<name> at a world position.
	/// </summary>
	public static ParticleEffectObj Show (string name, Vector3 pos) {
		ParticleEffectObj effectObj = EffectCache.getCacheEffect(name);
		if (effectObj == null) {
			// Every instance is out (or the pool was never made): a new one joins the pool.
			effectObj = Create("prefabs/effects/" + name, EffectCache.m_objEffectCacheDir != null ? EffectCache.m_objEffectCacheDir.transform : null);
			effectObj.m_bNoNeedUpdateEffect = !(name == "bomb_02" || name == "5_swap");
			EffectCache.addCacheEffect(name, effectObj);
		}
		effectObj.m_fShowTime = 0f;
		effectObj.m_fShowLife = name == "5_swap" ? SodaUtil.m_fProp5Time + 0.2f : 1f;
		effectObj.transform.position = pos;
		foreach (ParticleSystem ps in effectObj.m_effectGo.GetComponentsInChildren<ParticleSystem>()) {
			ps.Play();
		}
		return effectObj;
	}

	/// <summary>
	/// Shows the effect prefab at a position local to the parent (the guide effects).
	/// </summary>
	public static ParticleEffectObj playEffect (string resPath, Vector2 localPos, Transform parent) {
		ParticleEffectObj effectObj = Create(resPath, parent);
		effectObj.transform.localPosition = localPos;
		effectObj.m_bUsed = true;
		// It lasts until its delayDestroyEffect, not the life Update gives.
		effectObj.m_bNoNeedUpdateEffect = true;
		return effectObj;
	}

	private static ParticleEffectObj Create (string resPath, Transform parent) {
		GameObject prefab = Resources.Load<GameObject>(resPath);
		GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(resPath);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		ParticleEffectObj effectObj = go.AddComponent<ParticleEffectObj>();
		effectObj.m_effectGo = go;
		return effectObj;
	}

	public GameObject getEffectGO () {
		return m_effectGo;
	}

	void Update () {
		if (m_bNoNeedUpdateEffect || !m_bUsed) {
			return;
		}
		m_fShowTime += Time.deltaTime;
		if (m_fShowTime >= m_fShowLife) {
			removeEffect();
		}
	}

	public void delayRemoveEffect (float delay) {
		StartCoroutine(removeAfter(delay));
	}

	private IEnumerator removeAfter (float delay) {
		yield return new WaitForSeconds(delay);
		removeEffect();
	}

	/// <summary>
	/// The instance goes back to the pool hidden.
	/// </summary>
	private void removeEffect () {
		// Hiding it also ends its pending removals, so a later use is not cut short.
		m_effectGo.SetActive(false);
		m_bUsed = false;
	}

	public void delayDestroyEffect (float delay) {
		Destroy(gameObject, delay);
	}
}
