using UnityEngine;
using SODA;

/// <summary>
/// One shown effect (also the unit of EffectCache's pool). For now an empty object at the spot,
/// removed after its delay.
/// </summary>
public class ParticleEffectObj : MonoBehaviour {
	public bool m_bUsed;
	public GameObject m_effectGo;
	public bool m_bNoNeedUpdateEffect;

	public static ParticleEffectObj CreateAndShow (Tile tile, enumParticleEffectType type) {
		return Create(type.ToString(), tile.transform.position, null);
	}

	public static ParticleEffectObj CreateAndShow (Vector2 pos, enumParticleEffectType type) {
		return Create(type.ToString(), pos, null);
	}

	/// <summary>
	/// Shows the effect at a position local to the parent.
	/// </summary>
	public static ParticleEffectObj playEffect (string resPath, Vector2 localPos, Transform parent) {
		return Create(resPath, localPos, parent);
	}

	private static ParticleEffectObj Create (string name, Vector3 pos, Transform parent) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent, false);
			go.transform.localPosition = pos;
		} else {
			go.transform.position = pos;
		}
		ParticleEffectObj effectObj = go.AddComponent<ParticleEffectObj>();
		effectObj.m_effectGo = go;
		effectObj.m_bUsed = true;
		return effectObj;
	}

	public GameObject getEffectGO () {
		return m_effectGo;
	}

	public void delayRemoveEffect (float delay) {
		Destroy(gameObject, delay);
	}

	public void delayDestroyEffect (float delay) {
		Destroy(gameObject, delay);
	}
}
