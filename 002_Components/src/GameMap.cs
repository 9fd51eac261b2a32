/*
 * Splits a map's area into a grid of 5.12 by 5.12 tiles and creates one MapRegion for each whole
 * tile, stored both in a [y][x] jagged array and in the Regions set. GetRegion finds the tile
 * under one position, and GetRegions lists the tiles overlapping a box; both are clamped to the
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Meta.Model;
using Hope.Common.Model;
using Debug = UnityEngine.Debug;

public class GameMap
{
	public MapObject Meta;
	public string Name { get; private set; }
	public byte MapTypeId { get; set; }

	public HashSet<MapRegion> Regions = new HashSet<MapRegion>();
	private readonly MapRegion[][] worldRegions;

	public GameMap(MapObject meta)
	{
		this.Meta = meta;
		var area = new BoundingBox(new Vector(0, 0), meta.Size);
		var tileDimensions = new Vector(5.12f,5.12f);
		this.MapTypeId = meta.Id;

		this.Name = meta.Name;
		this.Area = area;
		this.TileDimensions = tileDimensions;
		// Sizes are scaled by 100 and divided as integers, which drops any partial tile: a width
		// of 20 gives 3 columns, since 20 / 5.12 ≈ 3.9 is truncated.
		this.TileX = (int) (this.Area.Size.X*100) / (int)(tileDimensions.X*100);
		this.TileY = (int) (this.Area.Size.Y*100) / (int)(tileDimensions.Y*100);
		Debug.LogFormat("Area.Size.Y / (double)tileDimensions.Y = {0},{1},{2}", this.Area.Size.Y / tileDimensions.Y,this.Area.Size.Y,tileDimensions.Y);
		Debug.LogFormat("create game map Size={0} TileX={1},TileY={2},Area.Size.X.={3},Area.Size.Y={4}", meta.Size, this.TileX, this.TileY, Area.Size.X,Area.Size.Y);
		this.worldRegions = new MapRegion[this.TileY][];
		// Indices start at 1 and run row by row from the highest y down: with 3 columns and 2
		// rows, row 1 gets indices 1 to 3 and row 0 gets 4 to 6.
		short index = 1;
		for (int y = TileY - 1; y >= 0; --y)
		{
			this.worldRegions[y] = new MapRegion[this.TileX];

			for (int x = 0; x < TileX; ++x)
			{
				MapRegion region = new MapRegion(meta, x, y, index);
				this.worldRegions[y][x] = region;
				this.Regions.Add(region);
				index++;
			}
		}
	}
	public BoundingBox Area { get; private set; }
	public Vector TileDimensions { get; private set; }
	public int TileX { get; private set; }
	public int TileY { get; private set; }
	/// <summary>
	/// Returns null outside the area or inside a dropped partial edge tile. Otherwise the offset
	/// is floored per axis, so an offset of (12, 3) with 5.12 tiles gives cell (2, 0).
	/// </summary>
	public MapRegion GetRegion(Vector position)
	{
		Vector p = position - this.Area.Min;
		if (p.X < 0 || p.X >= this.Area.Size.X || p.Y < 0 || p.Y >= this.Area.Size.Y)
		{
			return null;
		}

		int x = (int)(p.X / this.TileDimensions.X);
		int y = (int)(p.Y / this.TileDimensions.Y);
		if (x >= this.TileX || y >= this.TileY)
		{
			return null;
		}
		return this.worldRegions[y][x];

	}
	
    /// <summary>
    /// Copies the lazy iterator into an array, so the tiles are computed once when this is called;
    /// they come out column by column.
    /// </summary>
    public IEnumerable<MapRegion> GetRegions(BoundingBox area)
	{
		return this.GetRegionsEnumerable(area).ToArray();
	}

	private IEnumerable<MapRegion> GetRegionsEnumerable(BoundingBox area)
	{
		BoundingBox intersectArea = this.Area.IntersectWith(area);

		Vector minOffset = intersectArea.Min - this.Area.Min;
		Vector maxOffset = intersectArea.Max - this.Area.Min;

		int x0 = Math.Max((int)(minOffset.X / this.TileDimensions.X), 0);
		// Upper bounds are rounded up and exclusive, so a box from x 3 to 11 covers columns 0 to
		// 2: 3 / 5.12 floors to 0, and 11 / 5.12 ≈ 2.15 rounds up to 3.
		int x1 = Math.Min((int)Math.Ceiling(maxOffset.X / this.TileDimensions.X), this.TileX);
		int y0 = Math.Max((int)(minOffset.Y / this.TileDimensions.Y), 0);
		int y1 = Math.Min((int)Math.Ceiling(maxOffset.Y / this.TileDimensions.Y), this.TileY);
		for (int x = x0; x < x1; ++x)
		{
			for (int y = y0; y < y1; ++y)
			{
				yield return this.worldRegions[y][x];
			}
		}
	}
}
