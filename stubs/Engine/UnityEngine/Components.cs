// Stand-in for UnityEngine's built-in components (renderers, particles, light, camera, animator, audio, text), written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		internal Dictionary<string, object> mV = new Dictionary<string, object>();
		public void SetFloat(string name, float value) { mV[name] = value; }
		internal Color GetColor(string name) { return mV.TryGetValue(name, out var v) ? (Color)v : Color.white; }
		internal void SetColor(string name, Color value) { mV[name] = value; }
	}

	public class Renderer : Behaviour
	{
		Material mMat;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material { get { return mMat ?? (mMat = new Material { name = name + " (Instance)" }); } set { mMat = value; } }
	}
	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public enum ParticleSystemScalingMode { }

	public struct MinMaxGradient
	{
		public static implicit operator MinMaxGradient(Color c) { return default; }
	}

	public class ParticleSystem : MonoBehaviour
	{
		public struct MainModule
		{
			public MinMaxGradient startColor { set { } }
			public ParticleSystemScalingMode scalingMode { set { } }
		}
		bool mPlaying;
		float mFrom, mAt;
		/// <summary>
		/// This stub returns an empty module whose setters do nothing, unlike Unity, where they
		/// change the system.
		/// </summary>
		public MainModule main { get { return default; } }
		float Elapsed { get { return mPlaying ? mAt + Time.time - mFrom : mAt; } }
		/// <summary>
		/// Reports playing only for the first second, whatever the system's duration, unlike Unity.
		/// </summary>
		public bool isPlaying { get { return mPlaying && Elapsed < 1f; } }
		void OnEnable() { mAt = 0f; Play(); }
		void OnDisable() { Stop(); }
		public void Play() { if (!mPlaying) { mPlaying = true; mFrom = Time.time; } }
		public void Pause() { mAt = Elapsed; mPlaying = false; }
		public void Stop() { mAt = 0f; mPlaying = false; }
		public void Simulate(float t) { mPlaying = false; mAt = t; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class Camera : Behaviour
	{
		static List<Camera> sAll = new List<Camera>();
		public float orthographicSize = 5f;
		public Camera() { sAll.Add(this); }
		public static Camera main { get { sAll.RemoveAll(c => !c); return sAll.Find(c => c.isActiveAndEnabled && c.tag == "MainCamera"); } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * w, c.y + (p.y / Screen.height * 2f - 1f) * h, c.z + p.z);
		}
	}

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		public float normalizedTime;
	}

	public class Animator : MonoBehaviour
	{
		float mFrom;
		public RuntimeAnimatorController runtimeAnimatorController { set { mFrom = Time.time; } }
		void OnEnable() { mFrom = Time.time; }
		/// <summary>
		/// Gives seconds since the last enable, not the per-loop fraction that Unity reports.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { normalizedTime = isActiveAndEnabled ? Time.time - mFrom : 0f }; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		/// <summary>
		/// Plays nothing in this stub, unlike Unity.
		/// </summary>
		public void Play() { }
		public void Pause() { }
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}
}
