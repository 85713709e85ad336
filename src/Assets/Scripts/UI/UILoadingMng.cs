using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// 씬 이동시 로딩 표시를 위한 UI 스크립트
/// </summary>
public class UILoadingMng : MonoBehaviour
{
    //로딩 표시를 위한 UI MNG
    public UIMng mUiMng;

    //로딩 텍스트
    public UILabel mLodingText;

    //로딩 UI 패널
    public GameObject mLoadingPanel;

    //SCENE 애니메이터가 붙은 오브젝트
    public GameObject mSceneAnimatorObj;

    //SCENE 애니메이터
    public Animator mSceneAnimator;

    //씬 닫기 애니메이터
    public RuntimeAnimatorController mClose;

    //씬 열기 애니메이터
    public RuntimeAnimatorController mOpen;

    public GameObject mLoadingBackPanel;

    public GameObject mGameStartEffect;
    public ParticleSystem mGameStartEffectLeft;
    public ParticleSystem mGameStartEffectRight;

    //로딩상태를 체크하기 위한 플래그
    bool mIsDone = false;
    //로딩 시간 체크를 위한 타임 변수
    float mTime = 0f;
    //씬을 비동기 방식으로 읽기 위해 사용하는 변수
    AsyncOperation mAsyncOperation;

    //로딩 표시 UI 열림상태 encod
    int mEfftctOn = 0;
    //0 is nothing, 1 is loading off, 2 is Open
    
    public UILabel mTipText;
    int mTipIdx;
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so keys Tip_0 to Tip_8 are used.
    /// </summary>
    int mTipCnt = 9; // max tip number + 1

    void Start()
    {
        //실행과 동시에 로딩 UI 열기
        LodingInit();
    }

    // Update is called once per frame
    void Update()
    {
        // Counts from the reset in OnSceneLoad and is scaled by Time.timeScale.
        mTime += Time.deltaTime;
        //씬이 로딩되면 3초 뒤에 씬을 전환
        if (mIsDone && mTime >= 3f)
        {
            //씬 전환 허락
            mAsyncOperation.allowSceneActivation = true;

            //사용자 정보 동기화
            if (mUiMng.mTopInfoMng != null)
            {
                mUiMng.mTopInfoMng.PlayerLevelInfoRefresh();
            }
        }

        //로딩 UI가 열리면 연출 체크
        if (mEfftctOn > 0)
        {
            //한번 연출이 재생 되었는지 체크
            if (mSceneAnimatorObj.activeSelf && mSceneAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f ||
                mGameStartEffect.activeSelf && mGameStartEffectLeft.isPlaying == false)
            {
                //재생되었으면 로딩 상태에 따른 다음 스텝 
                AnimationEndCheck();
            }
        }
    }

    // 로딩 컨텐츠 초기화
    void LodingInit()
    {
        mLodingText.text = "Loading";
    }

    //로딩 상태에 따른 다음 스텝 
    void AnimationEndCheck()
    {
        // 1 follows a close animation and shows the loading panel. 2 follows an open or end effect
        // and hides this object. mEfftctOn is not cleared here.
        if (mEfftctOn == 1)
        {
            mLoadingPanel.SetActive(true);
        }
        else
        {
            //다시 비활성화
            gameObject.SetActive(false);
        }
    }

    //로딩컨텐츠 설정
    public void SetLoading(bool activeFlag, Constant.LodingMode setMode)
    {
        // The back panel is on for every mode except Login. Loding mode keeps the current tip
        // text.
        mLoadingBackPanel.SetActive(true);

        switch(setMode)
        {
            case Constant.LodingMode.Loding:
                mLodingText.text = "Loading";
                break;
            case Constant.LodingMode.ServerConnect:
                mLodingText.text = "Server Connection";
                mTipText.text = string.Empty;
                break;
            case Constant.LodingMode.Login:
                mLodingText.text = "Login";
                mTipText.text = string.Empty;
                mLoadingBackPanel.SetActive(false);
                break;
        }

        mGameStartEffect.SetActive(false);

        SetLoadingPanel(true);
        gameObject.SetActive(activeFlag);
        
    }

    //로딩 화면 UI 활성화/비활성화
    void SetLoadingPanel(bool isActive)
    {
        mLoadingPanel.SetActive(isActive);
    }

    //씬을 캐싱하는 함수
    public void OnSceneLoad(string strSceneName)
    {
        mTipIdx = UnityEngine.Random.Range(0, mTipCnt);
        mTipText.text = "Tip.\n" + Constant.LoadLanguageText("Tip_" + mTipIdx).Replace("\\n","\n");
        // Fades the tip to opaque white over 3.5 seconds, starting from whatever colour it has.
        DOTween.To(() => mTipText.color, x => mTipText.color = x, new Color(1f, 1f, 1f, 1f), 3.5f);
        //로딩 타임 초기화
        mTime = 0f;

        //로딩 화면 UI 비활성화
        CloseScene();

        //씬 로딩을 위한 코루틴 함수 호출
        print("OnLoadScene: " + strSceneName);

        // Update's 3-second wait and this tween use scaled time, so a timeScale of 0 would stall
        // them.
        if (Time.timeScale != 1f)
        {
            Time.timeScale = 1f;
        }
        StartCoroutine(StartLoad(strSceneName));
    }

    //씬을 캐싱하는 Coroutine
    public IEnumerator StartLoad(string strSceneName)
    {
        print("StartLoad: " + strSceneName);
        //AsyncOperation을 반환하는 LoadSceneAsync 함수로 씬을 캐싱
        mAsyncOperation = SceneManager.LoadSceneAsync(strSceneName);
        //씬 전환을 허락하지 않게 설정
        mAsyncOperation.allowSceneActivation = false;

        // mIsDone is set before the progress wait, so Update's 3-second timer does not wait for
        // progress 0.9.
        if (mIsDone == false)
        {
            mIsDone = true;

            //로딩 진행률이 90%가 될 때까지 무한루프
            while (mAsyncOperation.progress < 0.9f)
            {
                yield return true;
            }
        }
    }

    //마을 이펙트 시작
    public void EffectStart()
    {
        mLoadingPanel.SetActive(false);
        mGameStartEffect.gameObject.SetActive(false);
        // Turned off before on so OnEnable runs again even when the effect is already active.
        mGameStartEffect.gameObject.SetActive(true);
        gameObject.SetActive(true);
        mEfftctOn = 1;
    }

    //연출 이펙트 체크 함수
    void EffectController(bool isStop)
    {
        //로딩스크린 켜지기
        if (mEfftctOn == 1 && isStop)
        {            
            SetLoading(true, Constant.LodingMode.Loding);
            mGameStartEffectLeft.Pause();
            mGameStartEffectRight.Pause();
            mEfftctOn = 0;
        }
        //로딩스크린 꺼지기
        else if (mEfftctOn == 2 && isStop)
        {
            gameObject.SetActive(true);
            mGameStartEffect.SetActive(false);
            mEfftctOn = 0;
        }
    }

    //마을 이펙트 종료
    public void EffectEnd()
    {
        gameObject.SetActive(true);
        mLoadingPanel.SetActive(false);
        mGameStartEffect.SetActive(true);
        // Starts both particle systems as if 2 seconds had already passed.
        mGameStartEffectLeft.Simulate(2);
        mGameStartEffectRight.Simulate(2);
        mGameStartEffectLeft.Play();
        mGameStartEffectRight.Play();
        mEfftctOn = 2;
    }

    //씬 열기 이펙트 시작
    public void OpenScene()
    {
        mLoadingPanel.SetActive(false);
        mSceneAnimator.runtimeAnimatorController = mOpen;
        gameObject.SetActive(true);
        mSceneAnimatorObj.SetActive(true);
        // 2 hides this object once the open animation finishes.
        mEfftctOn = 2;
    }

    //씬 닫기 이펙트 시작
    public void CloseScene()
    {
        mLoadingPanel.SetActive(false);
        mSceneAnimator.runtimeAnimatorController = mClose;
        gameObject.SetActive(true);
        mSceneAnimatorObj.SetActive(true);
        // 1 shows the loading panel once the close animation finishes.
        mEfftctOn = 1;
    }
}
