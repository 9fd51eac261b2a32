/*
 * Minimap label for one NPC. SetName stores the NPC metadata and id and shows the NPC's name.
 * OnClickNpcName raises the static OnClick event with that metadata, so listeners get null if
 * SetName never ran.
 */
using System;
using Doozy.Engine.UI;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using UnityEngine;
using UnityEngine.UI;

public class MiniMapNpcItem : MonoBehaviour
{
    public Text _text;
    private NpcObject _meta;
    private ObjectId mmoId;

    public static event Action<NpcObject> OnClick;

    private void Awake()
    {
    }

    public void SetName(NpcObject meta, ObjectId mmoId)
    {
        _meta = meta;
        _text.text = meta.Name;
        this.mmoId = mmoId;
    }

    public void OnClickNpcName()
    {
        OnClick?.Invoke(_meta);
    }
}
