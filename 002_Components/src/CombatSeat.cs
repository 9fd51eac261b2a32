/*
 * Serializable seat description identified by camp, row and order. It holds the seat's screen
 * point and the template GameObject whose position marks the seat in the world.
 */
using Components.Battle.Scripts;
using Hope.Common.Model;
using System;
using UnityEngine;

[Serializable]
public class CombatSeat
{
    public string name;
    public BattleScreenCamp ScreenCamp;
    public BattleRow Row;
    public BattleUnitOrder Order;
    public Vector3 ScreenPoint;
    public GameObject Template;

    [HideInInspector]
    public bool IsModelLoaded;

    /// <summary>
    /// Reads Template on each access, so it throws while Template is unassigned; the constructor
    /// does not set it.
    /// </summary>
    public Vector3 OriginalPosition => Template.transform.position;

    public CombatSeat(BattleScreenCamp screenCamp, BattleRow row, BattleUnitOrder order, Vector3 screenPoint)
    {
        ScreenCamp = screenCamp;
        Row = row;
        Order = order;
        ScreenPoint = screenPoint;

        // The name joins the enum names of camp, row and order with underscores.
        name = string.Format("{0}_{1}_{2}", ScreenCamp, Row, Order);
    }

    public override string ToString()
    {
        return string.Format("ScreenCamp={0},Row={1},Order={2}", ScreenCamp, Row, Order);
    }
}
