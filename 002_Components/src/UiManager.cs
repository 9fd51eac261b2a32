/*
 * An empty MonoBehaviour: UiManager declares no fields or methods.
 */
using Doozy.Engine.UI;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Hope.Common.Protocol;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MongoDB.Bson;



public class UiManager : MonoBehaviour
{
     
}
