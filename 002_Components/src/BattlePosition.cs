/*
 * Scene singleton holding the battle seat layout. Awake publishes Instance and Start calls Init.
 * Init visits orders 1 to 5 in the front and rear rows of each camp and writes each matching
 * seat's ScreenPoint from its template's world position. The class also exposes the two side
 * centre positions and a raycast-based screen centre point.
 */
using Components.Battle.Scripts;
using Hope.Common.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattlePosition : MonoBehaviour
{
    public static BattlePosition Instance;

    [SerializeField]
    public List<CombatSeat> Seats = new List<CombatSeat>();

    public Transform LeftCenterTransform;
    public Transform RightCenterTransform;
    public Vector3 LeftCenterPosition => LeftCenterTransform.position;
    public Vector3 RightCenterPosition => RightCenterTransform.position;


    /// <summary>
    /// 获取战斗屏幕中间点
    /// </summary>
    public Vector2 ScreenCenterPosition
    {
        get
        {
            // Casts a zero-length 2D ray at the world point under the screen centre as seen by
            // BattleCamera. hit.point is where it meets a collider, or Vector2.zero if it meets
            // none. Integer division means a width of 1921 gives x = 960.
            var hit = Physics2D.Raycast(BattleManager.Instance.BattleCamera.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2)), Vector2.zero);
            return hit.point;
        }
    }


    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Init();
    }

    public void Init()
    {
        // Orders are tried as (BattleUnitOrder)(i + 1), so i = 0..4 maps to orders 1..5. A
        // camp/row/order combination with no seat is skipped, and only the first matching seat is
        // updated.
        for (int i = 0; i < 5; i++)
        {
            var seat_1_2 = Seats.FirstOrDefault(p => p.ScreenCamp == BattleScreenCamp.对方 && p.Row == BattleRow.Front && p.Order == (BattleUnitOrder)(i + 1));
            if (seat_1_2 != null)
            {
                var worldPosition = seat_1_2.Template.transform.position;
                // With a null camera the returned point is the world position's x and y unchanged,
                // and z is dropped.
                var screenPosition = RectTransformUtility.WorldToScreenPoint(null, worldPosition);
                seat_1_2.ScreenPoint = screenPosition;
            }

            var seat_1_1 = Seats.FirstOrDefault(p => p.ScreenCamp == BattleScreenCamp.对方 && p.Row == BattleRow.Rear && p.Order == (BattleUnitOrder)(i + 1));
            if (seat_1_1 != null)
            {
                var worldPosition = seat_1_1.Template.transform.position;
                var screenPosition = RectTransformUtility.WorldToScreenPoint(null, worldPosition);
                seat_1_1.ScreenPoint = screenPosition;
            }
        }

        // The same pass for the 友方 camp: front row, then rear row, for each order.
        for (int i = 0; i < 5; i++)
        {
            var seat_2_2 = Seats.FirstOrDefault(p => p.ScreenCamp == BattleScreenCamp.友方 && p.Row == BattleRow.Front && p.Order == (BattleUnitOrder)(i + 1));
            if (seat_2_2 != null)
            {
                var worldPosition = seat_2_2.Template.transform.position;
                var screenPosition = RectTransformUtility.WorldToScreenPoint(null, worldPosition);
                seat_2_2.ScreenPoint = screenPosition;
            }

            var seat_2_1 = Seats.FirstOrDefault(p => p.ScreenCamp == BattleScreenCamp.友方 && p.Row == BattleRow.Rear && p.Order == (BattleUnitOrder)(i + 1));
            if (seat_2_1 != null)
            {
                var worldPosition = seat_2_1.Template.transform.position;
                var screenPosition = RectTransformUtility.WorldToScreenPoint(null, worldPosition);
                seat_2_1.ScreenPoint = screenPosition;
            }
        }
    }
}
