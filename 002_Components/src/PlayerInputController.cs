/*
 * Turns pointer clicks on this object, and clicks relayed from the minimap, into ground-click
 * notifications. During a battle, a click is raycast from the battle camera and handed to
 * BattleManager.OnClickTarget, and no ground event is raised. Outside battle, the main-camera ray
 * collects each object it hits and picks a ground point. It then raises OnClickGroundAction with
 * that point and the hit list, moves the MouseFocus marker there and replays the marker's particle
 * systems. The minimap subscription lasts only from OnEnable to OnDisable.
 */
using System.Collections.Generic;
using Components.Battle.Scripts;
using Hope.Common.Model;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerInputController : MonoBehaviour, IPointerClickHandler
{
    public GameObject MouseFocus;
    /// <summary>
    /// Raised with the chosen world point and the distinct objects hit; minimap clicks pass an
    /// empty list.
    /// </summary>
    public static event System.Action<Vector3, List<GameObject>> OnClickGroundAction;
    private void OnEnable()
    {
        MiniMapDriver.OnClickMiniMap += OnClickMiniMap;
    }
    private void OnDisable()
    {
        MiniMapDriver.OnClickMiniMap -= OnClickMiniMap;
    }
    /// <summary>
    /// 当小地图被点击时
    /// </summary>
    /// <param name="p"></param>
    private void OnClickMiniMap(Vector p)
    {
        List<GameObject> objectList = new List<GameObject>();
        // VectorConverter maps the minimap Vector's X and Y to world x and z, with y set to 0.
        OnClickGroundAction(VectorConverter.VectorToVector2(p), objectList);
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        //如果是战斗模式中，处理单位选择
        if (BattleManager.IsBattleActive)
        {
            var cameraRay = BattleManager.Instance.BattleCamera.ScreenPointToRay(Input.mousePosition);
            // Collects every hit along the ray up to 100 world units, not just the nearest one.
            var hits3D = Physics.RaycastAll(cameraRay, 100);
            BattleManager.Instance.OnClickTarget(hits3D);
            Debug.LogFormat("OnPointerClick:" + hits3D.Length);
            return;
        }
        
        var mainCamera = Camera.main;
        var objectList = new List<GameObject>();
        var hits3DGround = Physics.RaycastAll(mainCamera.ScreenPointToRay(Input.mousePosition), 100);
        // Vector3.zero also means no ground point yet; if nothing on either ground layer is hit,
        // the event fires at the origin, lifted by 0.01 on y.
        var position3D = Vector3.zero;
        foreach (var item in hits3DGround)
        {
            Debug.LogFormat("hits3DGround item.point=" + item.point + ",item.collider.gameObject.layer=" + item.collider.gameObject.layer + ",md=" +LayerMask.NameToLayer("地面"));
            if (item.collider.gameObject.layer == LayerMask.NameToLayer("虚拟地面")
                || item.collider.gameObject.layer == LayerMask.NameToLayer("地面"))
            {
                Debug.LogFormat("found 地面," + item.collider.gameObject + ",item.point.y=" + item.point.y + ",position3d.y=" + position3D.y);
                // Keeps the highest ground hit. Hits at y 2 then y 1 keep y 2, while y 1 then y 2
                // end on y 2. A stored point exactly at the origin counts as unset.
                if (item.point.y < position3D.y && position3D != Vector3.zero) 
                    continue;
                Debug.LogFormat("item.point=" + item.point);
                position3D = item.point;
            }

            // Each hit object goes into the list once, whether or not it is on a ground layer.
            if (!objectList.Contains(item.collider.gameObject))
            {
                objectList.Add(item.collider.gameObject);
            }
        }
        Vector3 p = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        // Only the chosen ground point is used, raised 0.01 above the surface.
        p = new Vector3(position3D.x, position3D.y + 0.01f, position3D.z);
        Debug.LogFormat("------- p = "+ p);
        OnClickGroundAction(p, objectList);
        // This is checked after the OnClickGroundAction handlers have run, so the marker moves
        // only if the battle is still inactive at that point.
        if (!BattleManager.IsBattleActive)
        {
            MouseFocus.transform.position = new Vector3(p.x, p.y, p.z);
            Debug.LogFormat("MouseFocus.transform.position = " + MouseFocus.transform.position);
            foreach (var item in MouseFocus.GetComponentsInChildren<ParticleSystem>())
            {
                item.Play();
            }
        }


    }
}
