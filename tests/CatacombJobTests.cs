using UnityEngine;
using Xunit;

// Job 29: the catacomb grid games, from GridGames on the level's object as the catacomb level joins it (the grid
// interface on PfUiGridplay, the avatar camera with its GridCamera, the floor and wall prefabs as placeholders), its
// rooms read from data/Resources/TbCatacomb*.xml and its art from the CatacombCJ bundle; the grid is walked with
// the pad's axes, which the game reads beside the pointer (tile clicks need a raycast the stand-in never hits).
public class CatacombJobTests : EngineTest
{
    public CatacombJobTests()
    {
        WsWebService.InitGameSaveData();
    }

    private static UiItemInfo Item(string name, UiItemType type, float x, float y)
    {
        return JobUi.Item(name, type, x, y, 60f, 30f);
    }

    private static GameObject Prefab(string name)
    {
        return new GameObject(name, typeof(Renderer));
    }

    // the catacomb level as it is entered from the given level, built up to its first room
    private static GridGames Enter(string from, out UiGridplay ui)
    {
        Application.LoadLevel(from);
        typeof(RsResourceManager).TypeInitializer.Invoke(null, null);
        new GameObject("LevelScenes").AddComponent(typeof(LevelLoadingJobTests.LevelScenes));
        RsResourceManager.LoadLevel("Catacomb");
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Catacomb", 300));

        GameObject avatar = new GameObject("PfAvatar", typeof(Animation), typeof(AvAvatarController));
        GameObject camObj = new GameObject("PfAvatarCamera");
        camObj.AddComponent(typeof(Camera));
        camObj.AddComponent(typeof(GridCamera));

        GameObject uiObj = new GameObject("PfUiGridplay");
        uiObj.active = false;
        ui = (UiGridplay)uiObj.AddComponent(typeof(UiGridplay));
        ui._ItemInfo = new[]
        {
            Item("TxtMoves", UiItemType.TEXT, 20, 20), Item("TxtTimer", UiItemType.TEXT, 100, 20),
            Item("TxtInstruction", UiItemType.TEXT, 200, 20), Item("CcExit", UiItemType.BUTTON, 20, 420),
            Item("CcHelp", UiItemType.BUTTON, 100, 420),
        };
        uiObj.active = true;

        // the level's own objects: the door decor, CJ who leads the maze, Pierre who shows the pattern, the pickup sparkle
        // and the teleport effect
        new GameObject("PfWallDoorR60x4", typeof(Renderer));
        new GameObject("PfCJKMF", typeof(Animation));
        new GameObject("PfPierKMF", typeof(Animation), typeof(ObClickable), typeof(NPCAvatar));
        new GameObject("PfPrtCometSparkle", typeof(EllipsoidParticleEmitter));
        new GameObject("PfTeleport", typeof(Teleport));

        GameObject level = new GameObject("PfGridManager");
        level.active = false;
        GridGames grid = (GridGames)level.AddComponent(typeof(GridGames));
        level.AddComponent(typeof(CoIdleManager));
        // a floor tile two units across
        grid.mPfGameFloor = Prefab("PfGameFloor");
        ((MeshFilter)grid.mPfGameFloor.AddComponent(typeof(MeshFilter))).mesh.bounds = new Bounds(Vector3.zero, new Vector3(2f, 0.1f, 2f));
        grid.mPfWalls = Prefab("PfWalls");
        grid.mPfWallDoor = Prefab("PfWallDoor");
        grid.mPfWallEndCap = Prefab("PfWallEndCap");
        grid.mPfPrtMagicNotes = new GameObject("PfPrtMagicNotes", typeof(EllipsoidParticleEmitter));
        grid._PfBanjo = Prefab("PfItemBanjo");
        foreach (string tex in new[] { "mGameFloorStart", "mGameFloorFinish", "mGameFloor", "mGameFloorGrid", "mGameFloorLeft", "mGameFloorRight", "mGameFloorDef", "mGameFloorC" })
        {
            typeof(GridManager).GetField(tex).SetValue(grid, new Texture2D(4, 4) { name = tex });
        }
        grid.mAudioClips = new AudioClip[8];
        for (int i = 0; i < 8; i++) grid.mAudioClips[i] = new AudioClip() { name = "SndCatacomb" + i };
        grid.mTableLevel = (TextAsset)Resources.Load("TbCatacombLevel");
        grid.mTableTerrain = (TextAsset)Resources.Load("TbCatacombTerrain");
        grid.mTableTerrainDecor = (TextAsset)Resources.Load("TbCatacombTerrainDecor");
        grid.mTableTextures = (TextAsset)Resources.Load("TbCatacombTextures");
        level.active = true;

        Assert.True(PlayerLoop.RunUntil(() => grid._setupComplete, 300));
        return grid;
    }

    [Fact]
    public void CatacombIsBuiltAndWalkedThroughItsMazeRoomsWithTheMovesCounted()
    {
        // the catacombs are entered from the jungle
        UiGridplay ui;
        GridGames grid = Enter("Jungle", out ui);
        SubGrid first = grid._currentGrid;
        Assert.NotNull(first._next);
        Assert.Equal(2f, grid._gridSize);

        // each maze room: the items on its one way through first, each counted off the moves, then the exit
        foreach (SubGrid room in new[] { first, first._next })
        {
            Assert.True(PlayerLoop.RunUntil(() => grid._currentGrid == room && room._playing && room._gridAvatar._moveState == 0, 600));
            int items = ui._numMoves;
            Assert.True(items > 0);
            for (int left = items; left > 0; left--)
            {
                Walk(grid, n => n._itemObj != null && n.GetVisibility(ref n._itemObj));
                Assert.Equal(left - 1, ui._numMoves);
            }
            Assert.True(room._gridArray[room._gameEndGridX, room._gameEndGridY].GetVisibility(ref room._gridArray[room._gameEndGridX, room._gameEndGridY]._floorObj));
            Walk(grid, n => n._gameState == GGNODESTATE.eFinish);
            Assert.False(room._playing);
        }

        // on out of the last room to its gold star and the reward; then back to the jungle with a gold star kept
        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Jungle", 900));
        Assert.Equal(1, SceneData.GetGoldStars("JungleCaverns"));
        Assert.Equal("PfMarker_GridPlayExit", AvAvatar.pStartLocation);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void CrystalCatacombShowsEachRoomsPatternWhichThePlayerFollowsToTheFinish()
    {
        // from the town the catacombs are Pierre's: he hops the room's path of colours first, then the player follows it
        UiGridplay ui;
        GridGames grid = Enter("Town", out ui);
        SubGrid first = grid._currentGrid;
        Assert.IsType<GridGameFollowPattern>(first);
        bool retried = false;
        foreach (SubGrid room in new[] { first, first._next })
        {
            Assert.True(PlayerLoop.RunUntil(() => grid._currentGrid == room && room._playing, 600));
            System.Collections.Generic.List<GridNode> shown = new System.Collections.Generic.List<GridNode>();
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                GridNode at = room._gridArray[room._gridNPC._curLocX, room._gridNPC._curLocY];
                if (!grid._allowInput && at._gameState == GGNODESTATE.eCorrect && !shown.Contains(at)) shown.Add(at);
                return grid._allowInput;
            }, 1200));
            // the whole path was shown, and only it
            int path = 0;
            foreach (GridNode n in room._gridArray) if (n != null && n._gameState == GGNODESTATE.eCorrect) path++;
            Assert.Equal(path, shown.Count);

            if (!retried)
            {
                // a wrong colour sends the player back to the start, where the pattern is shown again
                retried = true;
                Walk(grid, n => n._gameState == GGNODESTATE.eIncorrect, true);
                Assert.Equal(GGNODESTATE.eStart, room._gridArray[room._gridAvatar._curLocX, room._gridAvatar._curLocY]._gameState);
                Assert.False(grid._allowInput);
                Assert.True(PlayerLoop.RunUntil(() => grid._allowInput, 1200));
            }

            int moves = ui._numMoves;
            foreach (GridNode step in shown)
            {
                Walk(grid, n => n == step);
            }
            Assert.Equal(moves + path, ui._numMoves);
            Walk(grid, n => n._gameState == GGNODESTATE.eFinish);
            Assert.False(room._playing);
        }

        Assert.True(PlayerLoop.RunUntil(() => Application.loadedLevelName == "Town", 900));
        Assert.Equal(1, SceneData.GetGoldStars("CrystalCaverns"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // the pad's direction (axis and value) that steps the avatar by dx, dy on the grid as the camera stands
    private static string Direction(GridManager gm, int dx, int dy)
    {
        int[] dirX = { 0, 1, 0, -1 };
        int[] dirY = { -1, 0, 1, 0 };
        string[] axes = { "Vertical 1", "Horizontal 1", "Vertical -1", "Horizontal -1" };
        for (int d = 0; d < 4; d++)
        {
            int m = d + gm._controlMod;
            m = m < 0 ? 3 : m > 3 ? 0 : m;
            if (dirX[m] == dx && dirY[m] == dy) return axes[d];
        }
        return null;
    }

    // walks the avatar the shortest way over the room's safe cells to the nearest cell that fits, one pad push a step
    private static void Walk(GridManager gm, System.Predicate<GridNode> goal, bool intoGoal = false)
    {
        SubGrid g = gm._currentGrid;
        GridPlayer p = g._gridAvatar;
        int w = g._gridWidth, h = g._gridHeight;
        int[] from = new int[w * h];
        for (int i = 0; i < from.Length; i++) from[i] = -1;
        System.Collections.Generic.Queue<int> open = new System.Collections.Generic.Queue<int>();
        int start = p._curLocY * w + p._curLocX, found = -1;
        from[start] = start;
        open.Enqueue(start);
        while (open.Count > 0 && found < 0)
        {
            int c = open.Dequeue();
            foreach (int[] d in new[] { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } })
            {
                int x = c % w + d[0], y = c / w + d[1];
                if (x < 0 || y < 0 || x >= w || y >= h || from[y * w + x] >= 0) continue;
                GridNode n = g._gridArray[x, y];
                if (n == null || n._walkable == 0 || !g.CheckMoveTo(x, y)) continue;
                if (n._gameState == GGNODESTATE.eIncorrect && !(intoGoal && goal(n))) continue;
                from[y * w + x] = c;
                if (goal(n)) { found = y * w + x; break; }
                open.Enqueue(y * w + x);
            }
        }
        Assert.True(found >= 0, "no way on from " + p._curLocX + "," + p._curLocY);
        System.Collections.Generic.List<int> path = new System.Collections.Generic.List<int>();
        for (int c = found; c != start; c = from[c]) path.Insert(0, c);
        foreach (int c in path)
        {
            string dir = Direction(gm, c % w - p._curLocX, c / w - p._curLocY);
            Play("axis " + dir + "\nwait\naxis " + dir.Split(' ')[0] + " 0");
            Assert.True(PlayerLoop.RunUntil(() => p._moveState == 0, 60));
            if (!intoGoal || c != found) Assert.Equal(c, p._curLocY * w + p._curLocX);
        }
    }
}
