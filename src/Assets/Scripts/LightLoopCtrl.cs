/*
 * Drives a light and its sibling particle systems in response to step events from DataMng, which
 * it observes from Start until OnDestroy. OnNotify calls TurnOn once the mode's step rule is met,
 * but only if the first particle system is stopped. TurnOn works only near the player. It plays
 * the particles, fades the light up to 2 over 5 seconds and then bounces it in a loop. Meanwhile
 * Update widens the particles from 0 to 1. TurnOff stops the particles, the tweens, the light and
 * the collider.
 */
using UnityEngine;
using DG.Tweening;

public class LightLoopCtrl : MonoBehaviour, IObserver {
  public ParticleSystemScalingMode scaleMode;

  private bool mIsScaling;
  private Light mLight;
  private BoxCollider2D mCollider;
  private ParticleSystem[] mParticles;
  /// <summary>
  /// One bounce half lasts 0.4 seconds and moves intensity by half this range, which is 0.2.
  /// </summary>
  private float mLoopDuration = 0.4f;
  private float mIntensityRange = 0.4f;
  private float mSliderValue = 1f;
  private float mParentSliderValue = 1f;

  void Awake() { 
  }

  private void OnDestroy() {
    if (DataMng.instance != null) {
      DataMng.instance.RemoveObserver (this);
    }
  }

  void Start() {
    mIsScaling = false;
    if (DataMng.instance != null) {
      DataMng.instance.AddObserver(this);
    }
    mLight = GetComponent<Light>();
    mLight.enabled = false;
    mParticles = transform.parent.GetComponentsInChildren<ParticleSystem>();
    for (int i=0; i<mParticles.Length; i++) {
		mParticles[i].Stop();
    }
    mCollider = GetComponent<BoxCollider2D>();
    mCollider.enabled = false;
  }

  private void Update() {
    if (mIsScaling) {
      for (int i=0; i<mParticles.Length; i++) {
        // Only x and z follow the slider, so the particles widen while their height stays at 1.
        mParticles[i].transform.localScale = new Vector3(mSliderValue, 1f, mSliderValue);
        if (mParticles[i].transform.parent != null) {
          mParticles[i].transform.parent.localScale = new Vector3(mParentSliderValue, mParentSliderValue, mParentSliderValue);
        }
        var main = mParticles[i].main;
        main.scalingMode = scaleMode;
      }
    }
  }

  public void TurnOff(bool force) {
    // Unless forced, the light switches off only while the step count plus LightSteps[2] is still
    // below the configured step_count.
    if ((force || DataMng.instance.GetSteps() + DataMng.LightSteps[2] < UserdataContainer.instance.InGameSettingInfo.step_count) &&
       mLight != null) {
      for (int i=0; i<mParticles.Length; i++) {
        mParticles[i].Stop();
      }
      // Killing the tweens ends the PlayIntensity/ReplayIntensity chain, which would otherwise
      // keep running.
      mLight.DOKill();
      mLight.enabled = false;
      mCollider.enabled = false;
    }
  }

  public void TurnOn() {
    if (mLight != null) {
      // Returns early if the player is more than 3.5 units away horizontally or more than 6.5
      // units away vertically.
      if (Mathf.Abs(transform.parent.transform.position.x - StageMng.instance.Player.transform.position.x) > 3.5f) {
        return;
      }
      if (Mathf.Abs(transform.parent.transform.position.y - StageMng.instance.Player.transform.position.y) > 6.5f) {
        return;
      }

      for (int i=0; i<mParticles.Length; i++) {
		mParticles[i].Play();
      }
      mLight.enabled = true;
      mCollider.enabled = true;
      mLight.DOIntensity(2f, 5f).OnComplete(() => {
        PlayIntensity();
      });
      // The slider restarts at 0 and OutExpo carries it to 1 over 5 seconds. Update applies the
      // value each frame until FinishScaling clears mIsScaling.
      mSliderValue = 0f;
      Tweener tweener_slider = DOTween.To(()=>mSliderValue, x=>mSliderValue=x, 1f, 5f).SetEase(Ease.OutExpo).OnComplete(()=>{
        FinishScaling();
      });
      mIsScaling = true;

    }
  }

  private void FinishScaling() {
    mIsScaling = false;
  }

  private void PlayIntensity() {
    if (mLight != null) {
      // This method and ReplayIntensity call each other, each step starting from the current
      // intensity. After the fade-in reaches 2, the light swings 2 → 2.2 → 2.0 and repeats.
      mLight.DOIntensity(mLight.intensity + (mIntensityRange / 2f), mLoopDuration).SetEase(Ease.OutBounce).OnComplete(() => {
        ReplayIntensity();
      });
    }
  }

  private void ReplayIntensity() {
    if (mLight != null) {
      mLight.DOIntensity(mLight.intensity - (mIntensityRange / 2f), mLoopDuration).SetEase(Ease.OutBounce).OnComplete(() => {
        PlayIntensity();
      });
    }
  }

  public void OnNotify(Constant.DataEvent e) {
    switch (e) {
      case Constant.DataEvent.Ingame_Step:
        if (DataMng.instance.GetTutorial()) {
          // The isPlaying check stops a light that is already lit from being restarted by later
          // step events.
          if (DataMng.instance.GetSteps() == 33 && mParticles != null && mParticles[0] != null && mParticles[0].isPlaying == false) {
            TurnOn();
          }
        } else if (StageMng.instance.IsBossStage()) {
          if (DataMng.instance.GetSteps() == 9 && mParticles != null && mParticles[0] != null && mParticles[0].isPlaying == false) {
            TurnOn();
          }
        } else if (StageMng.instance.IsDungeonStage()) {
          if (mParticles != null && mParticles[0] != null && mParticles[0].isPlaying == false) {
            TurnOn();
          }
        } else if (DataMng.instance.GetSteps() >= StageMng.STEP_TO_PORTAL + DataMng.LightSteps[2] &&
                   mParticles != null && mParticles[0] != null && mParticles[0].isPlaying == false) {
          TurnOn();
        }
        break;
      default : break;
    }
  }
}
