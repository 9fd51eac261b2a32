// Stand-in for Doozy.Engine.Nody: graphs are engine assets, so the host gives each node the views it shows
// and the game events that lead from it to another node (Back too: it leads only where a node names a way for it).
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.Nody.Models;
using Doozy.Engine.UI;
using UnityEngine;

namespace Doozy.Engine.Nody.Models
{
    public class Node : ScriptableObject
    {
        public string Name;

        // Views (category, name) shown while this node is active and hidden when it is left.
        public List<(string Category, string Name)> Views = new List<(string, string)>();

        // Game event name -> name of the node it leads to.
        public Dictionary<string, string> Transitions = new Dictionary<string, string>();
    }

    public class Graph : ScriptableObject
    {
        public List<Node> Nodes = new List<Node>();

        public Node ActiveNode { get; internal set; }

        // The first node added is where the graph starts.
        public Node AddNode(string nodeName, params (string Category, string Name)[] views)
        {
            var node = new Node { Name = nodeName, name = nodeName };
            node.Views.AddRange(views);
            Nodes.Add(node);
            return node;
        }

        public Node GetNodeByName(string nodeName) => Nodes.FirstOrDefault(n => n.Name == nodeName);
    }
}

namespace Doozy.Engine.Nody
{
    public class GraphController : MonoBehaviour
    {
        public static List<GraphController> Database = new List<GraphController>();

        public string ControllerName;

        public Graph Graph { get; set; }

        private void Awake()
        {
            if (!Database.Contains(this)) Database.Add(this);
        }

        private void OnEnable() => Message.AddListener<GameEventMessage>(OnGameEvent);

        private void OnDisable() => Message.RemoveListener<GameEventMessage>(OnGameEvent);

        private void Start()
        {
            if (Graph != null && Graph.ActiveNode == null && Graph.Nodes.Count > 0) Enter(Graph.Nodes[0]);
        }

        private void OnDestroy() => Database.Remove(this);

        public void GoToNodeByName(string nodeName)
        {
            Node node = Graph?.GetNodeByName(nodeName);
            if (node == null)
            {
                Debug.LogWarningFormat("GraphController {0}: no node named {1}", ControllerName, nodeName);
                return;
            }
            Enter(node);
        }

        private void OnGameEvent(GameEventMessage message)
        {
            Node active = Graph?.ActiveNode;
            if (active == null) return;
            if (active.Transitions.TryGetValue(message.EventName, out string target)) GoToNodeByName(target);
        }

        // Leaving a node hides its views that the next node does not show; entering shows the next node's views.
        private void Enter(Node node)
        {
            Node previous = Graph.ActiveNode;
            if (node == previous) return;
            Graph.ActiveNode = node;
            if (previous != null)
                foreach (var view in previous.Views.Except(node.Views)) UIView.HideView(view.Category, view.Name);
            foreach (var view in node.Views) UIView.ShowView(view.Category, view.Name);
        }
    }
}
