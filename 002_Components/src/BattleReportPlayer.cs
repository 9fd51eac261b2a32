using UnityEngine;
using UnityEngine;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Assets.Scripts.视图;

using Hope.Common.Code;
using Peppermint.DataBinding;

using Hope.Common.Protocol;


/// <summary>
/// Contains no behaviour; Start and Update are empty.
/// </summary>
public class BattleReportPlayer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
