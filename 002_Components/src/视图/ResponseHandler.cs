/*
 * Declares a public class in namespace 视图 that has no fields, methods or state.
 */
using DG.Tweening;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using Photon.MmoDemo.Server.Tools;
using UnityEngine;
using UnityEngine.Networking;


namespace 视图
{
	public class ResponseHandler
	{
	}
}
