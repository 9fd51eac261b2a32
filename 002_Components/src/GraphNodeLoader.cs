/*
 * Switches Nody graph controllers to named nodes, either from a button click using names set in
 * the inspector or through the static LoadNode calls. Before a switch, ResetAllGraph sends every
 * other controller that has an active non-default node back to default, unless the target is Dock;
 * LoadNodeNoReset skips this reset. Each path looks up the controller by name, returns early if
 * the node is already active, and logs an error if the node is missing. After a switch it plays a
 * page-open sound when Level3_IPL.Instance exists and is Ready.
 */
using System.Linq;
using Components.IPL.Scripts;
using Doozy.Engine.Nody;
using Doozy.Engine.Soundy;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 点击带这个脚本的按钮会切换到对应的graph node，同一个控制器下的其他节点会被关闭
/// </summary>
[RequireComponent(typeof(Button))]
public class GraphNodeLoader : MonoBehaviour
{
    public string ControllerName;
    public string NodeName;

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogErrorFormat("帮助中心 按钮不存在 {0}", gameObject.name);
            return;
        }

        _button.onClick.AddListener(OnClick);
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveAllListeners();
    } 

    private void OnClick()
    {
        // The reset runs before the controller lookup, so other graphs go back to default even
        // when this controller turns out to be missing.
        ResetAllGraph(ControllerName);
        var graph = GraphController.Database.FirstOrDefault(p => p.ControllerName == ControllerName);
        if (graph == null)
        {
            Debug.LogFormat("not found graph controller for {0},{1},{2}", ControllerName, NodeName, gameObject.name);
            return;
        }

        // Returning early when the node is already active also skips the sound.
        if(graph.Graph.ActiveNode.Name == NodeName)
            return;

        // The lookup result is used directly as the condition, so an unknown name falls through to
        // the error log.
        if (graph.Graph.GetNodeByName(NodeName))
        {
            graph.GoToNodeByName(NodeName);  

            if (Level3_IPL.Instance != null)  
                if(Level3_IPL.Instance != null)
                    if(Level3_IPL.Instance != null)
                        if (Level3_IPL.Instance.Ready)
                {
                    SoundyManager.Play("音效", "打开页面");
                }
                
        }
        else
        {
            Debug.LogErrorFormat("not found graph node for {0},{1},{2}", ControllerName, NodeName, gameObject.name);
        }
    }

    
    /// <summary>
    /// Static counterpart of OnClick for callers in code; nodeName defaults to "default", the same
    /// resting node that ResetAllGraph uses.
    /// </summary>
    public static void LoadNode(string controllerName, string nodeName = "default")
    { 
        
        Debug.LogFormat("LoadNode ----------- " + nodeName);
        ResetAllGraph(controllerName);
        var graph = GraphController.Database.FirstOrDefault(p => p.ControllerName == controllerName);
        if (graph == null)
        {
            Debug.LogFormat("not found graph controller for {0},{1}", controllerName, nodeName);
            return;
        }

        if(graph.Graph.ActiveNode.Name == nodeName)
            return;

        if (graph.Graph.GetNodeByName(nodeName))
        {
            graph.GoToNodeByName(nodeName);
            if (Level3_IPL.Instance != null)
                if(Level3_IPL.Instance != null)
                    if(Level3_IPL.Instance != null)
                        if(Level3_IPL.Instance.Ready)
                    {
                        SoundyManager.Play("音效", "打开页面");

                    }
        }
        else
        {
            Debug.LogErrorFormat("not found graph node for {0},{1}", controllerName, nodeName);
        }
    }
    
    /// <summary>
    /// Same as LoadNode without the ResetAllGraph step, so other controllers keep their current
    /// nodes.
    /// </summary>
    public static void LoadNodeNoReset(string controllerName, string nodeName = "default")
    { 
        var graph = GraphController.Database.FirstOrDefault(p => p.ControllerName == controllerName);
        if (graph == null)
        {
            Debug.LogFormat("not found graph controller for {0},{1}", controllerName, nodeName);
            return;
        }

        if(graph.Graph.ActiveNode.Name == nodeName)
            return;

        if (graph.Graph.GetNodeByName(nodeName))
        {
            graph.GoToNodeByName(nodeName);
              
            if (Level3_IPL.Instance != null)
                if (Level3_IPL.Instance.Ready)
                {
                    SoundyManager.Play("音效", "打开页面");

                }
        }
        else
        {
            Debug.LogErrorFormat("not found graph node for {0},{1}", controllerName, nodeName);
        }
    }
    
    /// <summary>
    /// Example: with the target Shop, Shop at node A, Bag at node B and Map at default, only Bag
    /// moves to default, because Shop is the target and Map is already there. Passing Dock returns
    /// at once and leaves every controller as it is.
    /// </summary>
    public static void ResetAllGraph(string graphName)
    {
        if (graphName == "Dock")
            return;

        foreach (var graph in GraphController.Database)
        {
            if (graph.ControllerName == graphName)
                continue;


            // Controllers with no active node are skipped along with those already at default, so
            // GoToNodeByName is never called for them.
            if (graph.Graph.ActiveNode == null || graph.Graph.ActiveNode.Name == "default")
                continue;


            graph.GoToNodeByName("default");
        }
    }
}
