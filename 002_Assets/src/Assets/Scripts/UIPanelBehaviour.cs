using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZalbeVik.Moblie;

/// <summary>
/// 界面基类。界面预制体的根节点挂脚本，子节点 EventReceiver 放界面内容：
/// 显示、隐藏（SetActive）都作用在 EventReceiver 上，根节点保持激活，协程照常运行。
/// 内容直接挂在根节点下的界面（如底框 BasePanel 的各 Anchor）：隐藏时收起根节点下显示着的子节点，显示时放回。
/// 由 UIManager.ShowPanel / ClosePanel 打开、关闭；事件在创建时注册，销毁时注销。
/// </summary>
public class UIPanelBehaviour : MonoBehaviour
{
    protected GameObject EventReceiver_;
    private List<GameObject> Hidden_ = new List<GameObject>();

    // 界面通用的关闭按钮 EventReceiver/CloseButton（用到时才找）
    protected GameObject CloseBtn_
    {
        get { return EventReceiver_.transform.FindChild("CloseButton").gameObject; }
    }

    void Awake()
    {
        EventReceiver_ = transform.FindChild("EventReceiver").gameObject;
        OnAwake();
        OnRegEvent();
    }

    IEnumerator Start()
    {
        yield return StartCoroutine(OnStart());
    }

    void Update()
    {
        OnUpdate();
    }

    void OnDestroy()
    {
        OnBeginDestroy();
        OnUnregEvent();
    }

    public void SetActive(bool active)
    {
        if (!active)
        {
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Hidden_.Add(child.gameObject);
                }
            }
        }
        foreach (GameObject go in Hidden_)
        {
            go.SetActive(active);
        }
        if (active)
        {
            Hidden_.Clear();
        }
        EventReceiver_.SetActive(active);
    }

    public bool GetActiveSelf()
    {
        return EventReceiver_.activeSelf;
    }

    // 打开：显示内容、填数据，等一帧布局完成和 OnCheckDelay 之后通知打开完毕（新手引导在此检查）
    public IEnumerator Show(params object[] args)
    {
        SetActive(true);
        OnShow(args);
        yield return null;
        yield return StartCoroutine(OnCheckDelay());
        OnActiveAnimationFinished();
    }

    // 从别的界面返回时重新显示，沿用打开时的数据；OnReShow 重置了按钮时同样等 OnCheckDelay（如祭坛的关闭按钮）
    public IEnumerator ReShow()
    {
        SetActive(true);
        OnReShow();
        yield return StartCoroutine(OnCheckDelay());
    }

    public IEnumerator Close()
    {
        OnClose();
        SetActive(false);
        yield break;
    }

    // 在渲染贴图相机前摆出角色模型，替换上一个
    protected IEnumerator ShowModel(Character chr, Vector3 position, Vector3 scale, Vector3 angle)
    {
        if (chr == null)
        {
            yield break;
        }
        yield return StartCoroutine(AssetLoader.PreloadCharacterModel(chr));
        Global.ClearChild(Global.GetRenderTextureCamera());
        GameObject model = AssetLoader.GetInstantiatedGameObject(chr.ModelPath);
        AssetLoader.OnLoadRole(model, chr, "stand", Global.GetRenderTextureCamera().transform, position, scale, angle);
        AssetLoader.SetShowParts(chr, model);
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual IEnumerator OnStart()
    {
        yield break;
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnBeginDestroy()
    {
    }

    protected virtual void OnShow(params object[] args)
    {
    }

    protected virtual void OnReShow()
    {
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnRegEvent()
    {
    }

    protected virtual void OnUnregEvent()
    {
    }

    // 打开后、检查新手引导前要等的事（如按钮动画）
    protected virtual IEnumerator OnCheckDelay()
    {
        yield break;
    }

    protected virtual void OnActiveAnimationFinished()
    {
        if (NoviceGuide.Instance != null)
        {
            NoviceGuide.Instance.CheckNoviceGuide("Open", gameObject.name);
        }
    }
}
