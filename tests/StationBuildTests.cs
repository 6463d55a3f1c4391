/*
 * Builds station modules with every tile prefab field filled by reflection, lets each module tile
 * itself, and counts the clones under its floor and ceiling roots to check the layout of each
 * module type. Station sets up the game manager and the level data that modules use for the
 * current station, line colours and name texts, so it runs before any module is built. The prop
 * and tile pool tests fill their pools from parent objects made here and check where objects sit
 * and whether they are active. The advert test depends on the host's fixed random seed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Station building, modules tiled from their tile prefabs, tile and prop pools, wall adverts.
public class StationBuildTests : GameTest
{
    /// <summary>
    /// Level data for one station, with line keys A and B bound to the given line ids. The values
    /// are set on the inactive object, so they are in place before the component wakes.
    /// </summary>
    static StationBuildData Data(int id, string name, int lineA, int lineB)
    {
        return Build<StationBuildData>(name, "StationName", name, "StationId", id, "KeyValueLineList", new List<LineKeyValue> {
            new LineKeyValue { Key = LINE_KEY.A, LineId = lineA }, new LineKeyValue { Key = LINE_KEY.B, LineId = lineB } });
    }

    static void Station()
    {
        GameMgr gm = BuildGameMgr();
        gm.tag = "GameMgr";
        gm.CurrentStation = new Station { Id = 21, Name = "Goya" };
        gm.CurrentLine = new Line { Id = 1 };
        Build<LevelMgr>("LevelMgr", "_stationBuildDataList", new List<StationBuildData> { Data(21, "Goya", 1, 0), Data(73, "Avenida de América", 0, 1) }).tag = "LevelMgr";
    }

    /// <summary>
    /// An empty object with a MeshRenderer, registered as an asset under the Tiles path. Each
    /// instance made from it is named after it plus "(Clone)", which Count matches on.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        EngineHost.RegisterAsset("Tiles/" + name, go);
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>
    /// Both decal ratios are 1, so the decal count can be predicted. The four roots and the canvas
    /// are set before the reflection loop, so the loop leaves them alone.
    /// </summary>
    static StationModule Module(MODULE_TYPE type, Vector4 dims)
    {
        StationModule m = Build<StationModule>(type.ToString(), "Type", type, "Dimensions", dims, "StationId", 21,
            "PlatformEntryList", new List<Vector4>(), "DecalMinRatio", 1f, "DecalMaxRatio", 1f);
        Set(m, "Floor_root", Child(m.gameObject, "Floor"), "Ceiling_root", Child(m.gameObject, "Ceiling"),
            "SpawnedProps_root", Child(m.gameObject, "Props"), "CanvasObj", Child(m.gameObject, "Canvas"));
        // There are two Text children named Name, so Texts returns two strings and the tests
        // expect the station name twice.
        Child(m.CanvasObj, "Name").AddComponent<Text>();
        Child(m.CanvasObj, "Name").AddComponent<Text>();
        // Each public GameObject field that is still null gets its own prefab named after the
        // field. Each public List<GameObject> field whose name ends in List gets two prefabs, with
        // suffixes 0 and 1. This way the counts can tell the two list entries apart, for example
        // WallLineColorList0 and WallLineColorList1.
        foreach (FieldInfo f in typeof(StationModule).GetFields())
            if (f.FieldType == typeof(GameObject) && f.GetValue(m) == null) f.SetValue(m, Prefab(f.Name));
            else if (f.FieldType == typeof(List<GameObject>) && f.Name.EndsWith("List")) f.SetValue(m, new List<GameObject> { Prefab(f.Name + "0"), Prefab(f.Name + "1") });
        return m;
    }

    static StationModule Tiled(MODULE_TYPE type, Vector4 dims)
    {
        StationModule m = Module(type, dims);
        m.TileThisElement();
        return m;
    }

    /// <summary>
    /// Includes inactive descendants. A match needs the exact clone name, so clones of other
    /// prefabs whose names share a prefix are not counted.
    /// </summary>
    static int Count(GameObject root, string prefab)
    {
        return root.GetComponentsInChildren<Transform>(true).Count(t => t.name == prefab + "(Clone)");
    }

    /// <summary>
    /// GetComponentsInChildren without an argument skips inactive objects, so only the visible name
    /// texts are returned.
    /// </summary>
    static string[] Texts(StationModule m)
    {
        return m.CanvasObj.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }

    /// <summary>
    /// The pool list starts empty. For each private instance GameObject field of PropManager, a
    /// root object with two children named Prop is assigned to it. Every prop pool therefore has
    /// exactly two objects to take in.
    /// </summary>
    static PropManager Props()
    {
        List<object> fields = new List<object> { "_propPool", new List<PropManager.PropPoolEntry>() };
        foreach (FieldInfo f in typeof(PropManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (f.FieldType == typeof(GameObject))
            {
                GameObject root = new GameObject(f.Name);
                Child(root, "Prop");
                Child(root, "Prop");
                fields.Add(f.Name);
                fields.Add(root);
            }
        return Build<PropManager>("PropManager", fields.ToArray());
    }

    [Fact]
    public void TilingAHallLaysFloorWallsRoofAndDecalsThenPlacesIt()
    {
        Station();
        // A 4 by 3 hall has 12 cells. The 10 on its edge become BorderFloor and the (4-2)*(3-2) =
        // 2 inside become BaseFloor.
        StationModule hall = Module(MODULE_TYPE.HALL, new Vector4(4, 3, 0, 0));
        // The hall gets one platform entry. The test still expects 12 base walls, 12 wall borders
        // and 12 coloured wall lines.
        hall.PlatformEntryList.Add(new Vector4(1, 0, 1, 0));
        hall.Position = new Vector3(10, 0, 0);
        hall.Rotation = new Vector3(0, 90, 0);
        // Tiling twice must give the same counts both times. A second TileThisElement therefore
        // replaces the earlier tiles instead of adding to them, and it reapplies Position and
        // Rotation to the transform.
        for (int pass = 0; pass < 2; pass++)
        {
            hall.TileThisElement();
            GameObject floor = hall.Floor_root;
            // Expected counts, in order: border floor, base floor, base wall, wall border,
            // WallLineColorList1, WallLineColorList0, and decals from both lists together. Station
            // 21 gets every coloured wall line from the second list entry and none from the first.
            // With ratios of 1 there is one decal per floor cell, so 12.
            Assert.Equal(new[] { 10, 2, 12, 12, 12, 0, 12 }, new[] { Count(floor, "BorderFloor"), Count(floor, "BaseFloor"), Count(floor, "BaseWall"),
                Count(floor, "WallBorder"), Count(floor, "WallLineColorList1"), Count(floor, "WallLineColorList0"), Count(floor, "FloorDecalList0") + Count(floor, "FloorDecalList1") });
            // One roof tile per cell: 4 * 3 = 12.
            Assert.Equal(12, Count(hall.Ceiling_root, "BaseRoof"));
            Assert.Equal(new Vector3(10, 0, 0), hall.transform.position);
            Assert.Equal(90f, hall.transform.eulerAngles.y, 3);
        }
        NoErrors();
    }

    [Fact]
    public void TilingCorridorsCornersBifurcationsPlatformsAndStairs()
    {
        Station();
        // A 3 by 2 corridor gives 6 floor cells (4 border and 2 base) and 6 roof tiles, but only 4
        // base walls.
        GameObject corridor = Tiled(MODULE_TYPE.CORRIDOR, new Vector4(3, 2, 0, 0)).gameObject;
        Assert.Equal(new[] { 4, 2, 4, 6 }, new[] { Count(corridor, "BorderFloor"), Count(corridor, "BaseFloor"), Count(corridor, "BaseWall"), Count(corridor, "BaseRoof") });
        // For dimensions 2, 2, 2, 3 the corner gives 10 floor cells, 9 border and 1 base, with 10
        // walls and 10 roof tiles.
        GameObject corner = Tiled(MODULE_TYPE.CORNER, new Vector4(2, 2, 2, 3)).gameObject;
        Assert.Equal(new[] { 9, 1, 10, 10 }, new[] { Count(corner, "BorderFloor"), Count(corner, "BaseFloor"), Count(corner, "BaseWall"), Count(corner, "BaseRoof") });
        // The bifurcation's floor and roof both cover 3*2 + 5*2 = 16 cells. The floor total is
        // checked without splitting it into border and base.
        GameObject bifurcation = Tiled(MODULE_TYPE.BIFURCATION, new Vector4(3, 2, 5, 2)).gameObject;
        Assert.Equal(16, Count(bifurcation, "BorderFloor") + Count(bifurcation, "BaseFloor"));
        Assert.Equal(16, Count(bifurcation, "BaseRoof"));
        // The 4 by 4 platform has 4 tiles each of border floor, base floor, inner border and outer
        // border, plus 12 walls. The track parts are 3 Track, 2 TrackFloor and 2 TrackMiddle. The
        // ceiling root holds 1 PlatformRoof, and there are 2 tunnel walls.
        StationModule platform = Tiled(MODULE_TYPE.PLATFORM, new Vector4(4, 4, 0, 0));
        GameObject p = platform.gameObject;
        Assert.Equal(new[] { 4, 4, 4, 4, 12, 3, 2, 2, 1, 2 }, new[] { Count(p, "BorderFloor"), Count(p, "BaseFloor"), Count(p, "PlatformInnerBorder"), Count(p, "PlatformOuterBorder"),
            Count(p, "BaseWall"), Count(p, "Track"), Count(p, "TrackFloor"), Count(p, "TrackMiddle"), Count(platform.Ceiling_root, "PlatformRoof"), Count(p, "PlatformTunnelWall") });
        // The platform's name texts are filled from the current station during tiling.
        Assert.Equal(new[] { "Goya", "Goya" }, Texts(platform));
        // A 6 by 4 stairs module has two of each left, middle and right stair piece, two of each
        // side wall and coloured line, and two wall borders.
        GameObject stairs = Tiled(MODULE_TYPE.REGULAR_STAIRS, new Vector4(6, 4, 0, 0)).gameObject;
        Assert.Equal(new[] { 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2 }, new[] { Count(stairs, "LeftStairsTile"), Count(stairs, "MiddleStairsTile"), Count(stairs, "RightStairsTile"),
            Count(stairs, "LeftStairsWall"), Count(stairs, "RightStairsWall"), Count(stairs, "LeftStairsWallLineColorList1"), Count(stairs, "RightStairsWallLineColorList1"),
            Count(stairs, "LeftStairsRoof"), Count(stairs, "MiddleStairsRoof"), Count(stairs, "RightStairsRoof"), Count(stairs, "LeftStairsWallBorder") });
        // Retiling the stairs must not double their tiles either.
        stairs.GetComponent<StationModule>().TileThisElement();
        Assert.Equal(new[] { 2, 2 }, new[] { Count(stairs, "LeftStairsTile"), Count(stairs, "RightStairsWall") });
        NoErrors();
    }

    [Fact]
    public void ModuleUpkeepRemovesTilesSpawnsAndRemovesPropsAndWritesTheStationName()
    {
        Station();
        StationModule hall = Tiled(MODULE_TYPE.HALL, new Vector4(3, 3, 0, 0));
        // RemoveTiles empties both roots completely.
        hall.RemoveTiles();
        Assert.Equal(0, hall.Floor_root.transform.childCount + hall.Ceiling_root.transform.childCount);
        // The pools are filled before spawning, and the bench pool's objects are copied out to
        // check them later.
        Props().FillPropList();
        List<GameObject> benches = PropManager.Instance.PropPoolStack.Find(e => e.Key == PropManager.PROP_TYPE.BENCH).ObjectPool.ToList();
        hall.AttachedPropList = new List<GenericProp>();
        // Each marker is a GenericProp of type BENCH placed under the hall. SpawnProps fills them
        // in list order.
        foreach (Vector3 place in new[] { new Vector3(1, 0, 2), new Vector3(-1, 0, 0) })
        {
            GenericProp marker = Build<GenericProp>("BenchSpot", "_propType", PropManager.PROP_TYPE.BENCH);
            marker.transform.SetParent(hall.transform);
            marker.transform.position = place;
            hall.AttachedPropList.Add(marker);
        }
        // Pooled benches are activated and moved onto the markers' world positions, the first
        // bench onto the first marker.
        hall.SpawnProps();
        Assert.True(benches[0].activeSelf && benches[1].activeSelf);
        Assert.Equal(new Vector3(1, 0, 2), benches[0].transform.position);
        Assert.Equal(new Vector3(-1, 0, 0), benches[1].transform.position);
        // After removal the spawned-props root is empty, and the bench objects compare equal to
        // null. Unity's == reports destroyed objects as null, so the benches are destroyed rather
        // than returned hidden to the pool.
        hall.RemoveProps();
        Assert.Equal(0, hall.SpawnedProps_root.transform.childCount);
        Assert.True(benches[0] == null && benches[1] == null);
        // SetStationTexts reads the current station again, so changing it and calling this
        // rewrites both name texts.
        GameMgr.Instance.CurrentStation = new Station { Id = 73, Name = "Avenida de América" };
        hall.SetStationTexts();
        Assert.Equal(new[] { "Avenida de América", "Avenida de América" }, Texts(hall));
        NoErrors();
    }

    [Fact]
    public void PropPoolsHoldEachRootsChildrenHidden()
    {
        PropManager props = Props();
        props.FillPropList();
        GameObject benchRoot = Get<GameObject>(props, "_benchRoot");
        // No PROP_TYPE appears twice, and the sorted keys equal every value of the enum. So there
        // is exactly one pool per prop type.
        Assert.Equal(props.PropPoolStack.Count, props.PropPoolStack.Select(e => e.Key).Distinct().Count());
        Assert.Equal(System.Enum.GetValues<PropManager.PROP_TYPE>(), props.PropPoolStack.Select(e => e.Key).OrderBy(k => k));
        // Each pool holds the two children of its root, inactive.
        Assert.All(props.PropPoolStack, e => Assert.Equal(2, e.ObjectPool.Count(o => !o.activeSelf)));
        // The bench pool keeps its root's children in child order.
        Assert.Equal(new[] { benchRoot.transform.GetChild(0).gameObject, benchRoot.transform.GetChild(1).gameObject },
            props.PropPoolStack.Find(e => e.Key == PropManager.PROP_TYPE.BENCH).ObjectPool);
    }

    [Fact]
    public void TilePoolsHandOutTilesAndTakeMaterials()
    {
        Station();
        GameObject[] parents = Enumerable.Range(0, 4).Select(i => new GameObject("Pool" + i)).ToArray();
        Material red = new Material(), line0 = new Material(), line1 = new Material();
        GameObject wallA = Prefab("WallA"), wallB = Prefab("WallB");
        // The pool sizes are 3 base, 2 border, 1 platform and 1 bump tile, each with its own
        // parent. The two wall prefabs and the two line materials are used by SetColorLine.
        TileMgr tiles = Build<TileMgr>("TileMgr", "_baseTilePoolParent", parents[0], "_borderTilePoolParent", parents[1],
            "_platformTilePoolParent", parents[2], "_platformBumpTilePoolParent", parents[3],
            "_baseTilePref", Prefab("Base"), "_borderTilePref", Prefab("Border"), "_platformTilePref", Prefab("Platform"), "_platformBumpsTilePref", Prefab("Bumps"),
            "_baseTileNumber", 3, "_borderTileNumber", 2, "_platformTileNumber", 1, "_platformTileBumpsNumber", 1,
            "_redTileMat", red, "_wallColorTilePref", new List<GameObject> { wallA, wallB }, "_colorLineMaterialList", new List<Material> { line0, line1 });
        tiles.CreateTiles();
        Assert.Equal(new[] { 3, 2, 1, 1 }, parents.Select(p => p.transform.childCount));
        // PopTile hands out a tile without reparenting it, so it stays under the base parent.
        GameObject tile = tiles.PopTile(TILE_TYPE.BASE);
        Assert.Same(parents[0].transform, tile.transform.parent);
        // PushTile puts the tile under the parent of the pool it is pushed to, whatever pool it
        // came from, and deactivates it.
        tiles.PushTile(TILE_TYPE.BORDER, tile);
        Assert.Same(parents[1].transform, tile.transform.parent);
        Assert.False(tile.activeSelf);
        // After SetTileLists the border parent holds its 2 tiles plus the pushed one. Three pops
        // from the border pool return exactly those 3 objects, in some order.
        tiles.SetTileLists();
        Assert.False(parents[2].transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(parents[1].GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.gameObject).OrderBy(g => g.GetInstanceID()),
            new[] { tiles.PopTile(TILE_TYPE.BORDER), tiles.PopTile(TILE_TYPE.BORDER), tiles.PopTile(TILE_TYPE.BORDER) }.OrderBy(g => g.GetInstanceID()));
        // The material only reaches tiles made by the next CreateTiles. After it, every base tile
        // renderer, including inactive ones, uses the red material.
        tiles.SetTileMaterial(TILE_TYPE.BASE, TILE_TEXTURE.RED);
        tiles.CreateTiles();
        Assert.All(parents[0].GetComponentsInChildren<Renderer>(true), r => Assert.Same(red, r.sharedMaterial));
        // With both lines white, the test expects the first wall prefab to take the second line
        // material and the second wall prefab to take the first.
        tiles.SetColorLine(LINE_KEY.A, Color.white);
        tiles.SetColorLine(LINE_KEY.B, Color.white);
        Assert.Same(line1, wallA.renderer.sharedMaterial);
        Assert.Same(line0, wallB.renderer.sharedMaterial);
        NoErrors();
    }

    [Fact]
    public void WallAdvertShowsARandomTextureEachTimeItIsEnabled()
    {
        List<Texture> textures = new List<Texture> { new Texture(), new Texture(), new Texture() };
        GameObject adv = new GameObject("WallAdv");
        adv.SetActive(false);
        adv.AddComponent<MeshRenderer>();
        Set(adv.AddComponent<WallAdv>(), "_textureList", textures);
        HashSet<Texture> shown = new HashSet<Texture>();
        // Twelve enable cycles. Each one reads the texture picked when the advert becomes active.
        for (int i = 0; i < 12; i++)
        {
            adv.SetActive(true);
            shown.Add(adv.renderer.material.mainTexture);
            adv.SetActive(false);
        }
        // Every texture shown comes from the list, and more than one is shown under the fixed
        // seed.
        Assert.Subset(new HashSet<Texture>(textures), shown);
        Assert.True(shown.Count > 1);
    }
}
