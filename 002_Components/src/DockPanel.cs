/*
 * Holds inspector-assigned references to four Doozy UIViews and a Nody GraphController; the class
 * declares no methods, so anything done with these references happens outside it.
 */
using Doozy.Engine.Nody;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Peppermint.DataBinding;
using Hope.Common.Model;
using Assets.Scripts.视图;
using Components.Battle.Scripts;

public class DockPanel : MonoBehaviour
{
    public UIView UIView_P1;
    public UIView UIView_P2;
    public UIView UIView_B1;
    public UIView UIView_B2;


    public GraphController GraphController;
}
