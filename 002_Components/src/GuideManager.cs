/*
 * Runs server-led tutorial steps. On新手指引 copies the eight parameters of a guide event into static
 * fields and GuideId. It then either handles the 任务栏, 道具详情按钮组 or 活动 guide types itself or calls
 * ShowGuide, which loads the step's node, finds the GuideButton registered under that id in the
 * static Buttons map and points RectGuidanceController at it. Buttons enter that map through
 * ButtonRegister, and SnapTo adds and registers one on a scroll item that lacks it. 我知道了 and 跳过教程
 * report GuideId to the server, clear the highlight and reset the id; the static ShowGuide
 * requests a guide by id.
 */
using Doozy.Engine.UI;
using Ez.Pooled;
using ExitGames.Client.Photon;
using Hope.Common;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手指引以服务器为准
/// 1. 客户端打开Room.unity,数据默认加载
/// 2. 客户端发包告诉服务器已解锁新手指引功能,否则新手指引不会触发.
/// 3. 服务器通过各种方式调用GuideManager进入新手指引流程.例如: 点击按钮101,登录游戏,解锁新手功能等等
/// 4. 流程完成后2个按钮: 我知道了,跳过新手教程.按下之后通知服务器解锁下一环节.
/// 5. 策划可自行配置ForceClickTarget为true时,玩家无法点击目标按钮以外的按钮.
/// 
/// 
/// 新手指引逻辑:
/// 1. 玩家点完我知道了之后,退出房间之前,需要清除当前指引(Set.ClearTarget(); GuideId = 0),否则会误触游戏按钮.
/// </summary>
public class GuideManager : MonoBehaviour
{
    /// <summary>
    /// Used for scroll list items: Rect is the element scrolled into view, and ButtonRect is the
    /// one that gets highlighted.
    /// </summary>
    public interface IGuideTarget
    {
        RectTransform Rect { get; set; }
        RectTransform ButtonRect { get; set; }

    }

    public static GuideManager Instance;
    public static GuideItemPosition GuideItemPosition;
    public static string GuideMessage;
    public static string GuideType;
    public static bool ForceClickTarget;
    /// <summary>
    /// 给外部使用的参数.例如: 101一级道具详情,游戏设备,上霸
    /// </summary>
    public static string RelatedInfo;
    /// <summary>
    /// An instance field, unlike the other guide state; zero means no guide is active, which the
    /// two reply methods check.
    /// </summary>
    public short GuideId;

    /// <summary>
    /// Shared across instances and keyed by guide id; Awake clears it, so a new GuideManager starts
    /// with no registrations.
    /// </summary>
    public static Dictionary<short, GuideButton> Buttons = new Dictionary<short, GuideButton>();
    void Start()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.新手指引, On新手指引);
    }

    private void OnDestroy()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.新手指引, On新手指引);
    }

    private void Awake()
    {
        Instance = this;
        Buttons.Clear();
    }

    public void ButtonRegister(GuideButton guideButton)
    {
        // Ids of zero or below are never registered, which matches the zero used for no active
        // guide.
        if (guideButton.GuideId <= 0)
        {
            return;
        }
        // Ids must be unique; a duplicate of a live button keeps the first registered button and
        // only logs an error. An entry whose button was destroyed is replaced.
        if (Buttons.TryGetValue(guideButton.GuideId, out GuideButton existing) && existing != null)
        {
            Debug.LogErrorFormat("新手指引按钮注册失败: name= {0},guideId = {1}, 不能重复注册", guideButton.gameObject.name, guideButton.GuideId);
            return;
        }

        Buttons[guideButton.GuideId] = guideButton;
        Debug.LogFormat("成功注册新手指引按钮,name={0},guideId={1},总数={2}", guideButton.gameObject.name, guideButton.GuideId, Buttons.Count);
    }

    /// <summary>
    /// 新手指引教程
    /// </summary>
    /// <param name="data"></param>
    void On新手指引(EventData data)
    {
        EventData response = data;
        // Keys 1 to 8 carry, in order, the id, text position, message, graph name, node name,
        // guide type, force-click flag and related info.
        GameUtils.TryReadDic(response.Parameters, 1, out short guideId);
        GameUtils.TryReadDic(response.Parameters, 2, out GuideItemPosition guideItemPosition);
        GameUtils.TryReadDic(response.Parameters, 3, out string message);
        GameUtils.TryReadDic(response.Parameters, 4, out string graphName);
        GameUtils.TryReadDic(response.Parameters, 5, out string nodeName);
        GameUtils.TryReadDic(response.Parameters, 6, out string guideType);
        GameUtils.TryReadDic(response.Parameters, 7, out bool forceClickTarget);
        GameUtils.TryReadDic(response.Parameters, 8, out string relatedInfo);
        Debug.LogFormat("收到了新手指引:{0},{1},{2},forceClickTarget={3}", guideType, guideId, relatedInfo, forceClickTarget);
        GuideMessage = message;
        GuideItemPosition = guideItemPosition;
        GuideId = guideId;
        GuideType = guideType;
        ForceClickTarget = forceClickTarget;
        RelatedInfo = relatedInfo;
        // The force-click flag is mirrored onto 新手指引.Instance as well as into the static field.
        新手指引.Instance.ForceClickTarget = forceClickTarget;

        // The typed guides only open or notify their panel and then return; only the fallback
        // branch calls ShowGuide with the graph and node names.
        if (GuideType == "任务栏")
        {
            Debug.LogFormat("处理 任务栏");
            GraphNodeLoader.LoadNode("Dock", "非战斗边栏");
            BaseViewModel<视图_任务栏>.Instance.处理新手指引();
            return;
        }

        else if (GuideType == "道具详情按钮组")
        {
            //注: 这个库里面已经处理了,理论上不可能走到这里.
            
            return;
        }
        else if (GuideType == "活动")
        {
            GraphNodeLoader.LoadNode("其他", "活动界面");
            return;
        }
        else
        {
            ShowGuide(guideId, guideItemPosition, message, graphName, nodeName);
        }

    }

    public void On新手指引_Callback(ScrollRect scrollRect, IGuideTarget vm)
    {
        RelatedInfo = "";
        StartCoroutine(SnapTo(scrollRect, vm, 0.5f));
    }

    IEnumerator<YieldInstruction> SnapTo(ScrollRect scrollRect, IGuideTarget vm, float delay = 0.2f)
    {
        // Waiting until the end of the frame lets the newly shown list lay out before positions
        // are read; a null Rect ends the coroutine without highlighting anything.
        yield return new WaitForEndOfFrame();
        RectTransform target = vm.Rect;
        if (target == null)
        {
            yield break;
        }

        GuideButton guideButton = target.GetComponent<GuideButton>();
        if (guideButton == null)
        {
            //缺少按钮.动态添一个.
            guideButton = target.gameObject.AddComponent<GuideButton>();
            // The added button takes the current GuideId and goes through ButtonRegister, so a
            // live button that already holds that id keeps its entry.
            guideButton.GuideId = GuideId;
            Instance.ButtonRegister(guideButton);
        }

        // Forces layout now so that the localPosition values read below are current.
        Canvas.ForceUpdateCanvases();
        Vector2 viewportLocalPosition = scrollRect.viewport.localPosition;
        Vector2 childLocalPosition = target.localPosition;
        // Negating the viewport position plus the child position moves the content so the child
        // sits at the viewport's origin; a viewport at (10,-20) and a child at (0,-300) give
        // content at (-10,320).
        Vector2 result = new Vector2(-(viewportLocalPosition.x + childLocalPosition.x), -(viewportLocalPosition.y + childLocalPosition.y));
        scrollRect.content.localPosition = result;
        // The delay, 0.5 seconds from On新手指引_Callback or 0.2 by default, passes before the
        // highlight is set.
        yield return new WaitForSeconds(delay);

        RectGuidanceController.Instance.SetTarget(vm.ButtonRect, GuideMessage);
    }
    public void ShowGuide(short guideId, GuideItemPosition guideItemPosition, string message, string graphName, string nodeName)
    {
        //1.打开界面.界面显示会注册所有按钮
        if (!string.IsNullOrEmpty(graphName) && !string.IsNullOrEmpty(nodeName))
        {
            GraphNodeLoader.LoadNode(graphName, nodeName);
        }

        // The button must be registered once the view is open; an unknown id logs an error and shows nothing.
        bool find = Buttons.TryGetValue(guideId, out GuideButton guideButton);
        if (!find)
        {
            Debug.LogErrorFormat("新手指引按钮未注册: guideId = {0}", guideId);
            return;
        }

        //2.打开聚焦和蒙版
        this.GuideId = guideId;
        GuideItemPosition = guideItemPosition;

        //3.聚焦文本位置
        Debug.LogFormat("GuideItemPosition to 11 " + GuideItemPosition.ToString());
        // GuideId and GuideItemPosition are stored before UpdatePosition reads the static
        // position, so a direct call without a server event still lays out the text.
        this.UpdatePosition();
        RectGuidanceController.Instance.SetTarget(guideButton.GetComponent<RectTransform>(), message);
    }

    private void UpdatePosition()
    {
        Debug.LogFormat("GuideItemPosition to 22 " + GuideItemPosition.ToString());
        // Each branch stretches the text box across the full width and pins it to one edge, with
        // the pivot on that edge: 上方 pins it to the top, 中间 to the vertical centre, and any other
        // value to the bottom.
        if (GuideItemPosition == GuideItemPosition.上方)
        {
            RectGuidanceController.Instance.TextContainer.pivot = new Vector2(0.5f, 1f);
            RectGuidanceController.Instance.TextContainer.anchorMin = new Vector2(0, 1);
            RectGuidanceController.Instance.TextContainer.anchorMax = new Vector2(1, 1);
        }
        else if (GuideItemPosition == GuideItemPosition.中间)
        {
            RectGuidanceController.Instance.TextContainer.pivot = new Vector2(0.5f, 0.5f);
            RectGuidanceController.Instance.TextContainer.anchorMin = new Vector2(0f, 0.5f);
            RectGuidanceController.Instance.TextContainer.anchorMax = new Vector2(1f, 0.5f);
        }

        else
        {
            RectGuidanceController.Instance.TextContainer.pivot = new Vector2(0.5f, 0f);
            RectGuidanceController.Instance.TextContainer.anchorMin = new Vector2(0f, 0f);
            RectGuidanceController.Instance.TextContainer.anchorMax = new Vector2(1f, 0f);
        }
    }
    public void 我知道了()
    {
        // Zero means there is nothing to confirm, so a repeated press sends no second event.
        if (GuideId == 0)
        {
            return;
        }
        NetworkFactory.SendOperationEvent(OperationEventCode.新手指引_操作我知道了, GuideId);

        RectGuidanceController.Instance.ClearTaget();
        GuideId = 0;
    }

    public void 跳过教程()
    {
        // Uses the same guard and reset as 我知道了, but sends a different operation code.
        if (GuideId == 0)
        {
            return;
        }
        NetworkFactory.SendOperationEvent(OperationEventCode.新手指引_操作跳过教程, GuideId);
        
        RectGuidanceController.Instance.ClearTaget();
        GuideId = 0;
    }

    /// <summary>
    /// 服务器通过各种方式唤醒指引,服务器根据数据库数据判定是否有下一阶段指引.然后发送下一阶段指引.
    /// </summary>
    /// <param name="id"></param>
    public static void ShowGuide(Int16 id)
    {
        Debug.LogFormat("--- ShowGuide " + id.ToString());
        NetworkFactory.SendOperationEvent(OperationEventCode.新手指引_操作请求指引, id);
    }
}
