/*
 * Moves the graph controller named Level3 to a given node, and does nothing if no such controller
 * is registered.
 */
using System.Linq;
using Doozy.Engine.Nody;
using UnityEngine;


public class GraphHelper:MonoBehaviour
{
    public void GoToLevel3GraphNode(string nodeName)
    {
        var controller = GraphController.Database.FirstOrDefault(p => p.ControllerName == "Level3");
        if (controller != null) controller.GoToNodeByName(nodeName);
    }
}
