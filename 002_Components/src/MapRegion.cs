/*
 * One grid tile of a map, holding its map metadata, column X, row Y and index, plus a GameObject
 * and a sprite handle that the constructor leaves unset; ToString gives, for example,
 * Region(2,0,5).
 */
using Hope.Common.Meta.Model;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

public class MapRegion
{
    public MapObject MapMeta;
    public short Index;
    
    public int X { get; private set; }
    public int Y { get; private set; }
    public GameObject GameObject;
    public AsyncOperationHandle<Sprite> SpriteHandler;
    public MapRegion(MapObject mapMeta,int x, int y,short index)
    {
        this.MapMeta = mapMeta;
        this.Index = index;
        this.X = x;
        this.Y = y;
    }
    public override string ToString()
    {
        return $"Region({X},{Y},{Index})";
    }
}
