using UnityEngine;
using Xunit;

// A catacomb grid cell (job 29): the floor built on it, the colours it shifts through, what stands on it.
public class GridNodeTests : EngineTest
{
    [Fact]
    public void CellShowsItsColoursHidesItsFloorAndHoldsOneItem()
    {
        GameObject floorPrefab = new GameObject("PfGameFloor", typeof(Renderer));
        Texture red = new Texture2D(4, 4) { name = "TxCatacombFloorRed" };
        Texture blue = new Texture2D(4, 4) { name = "TxCatacombFloorBlue" };
        GridNode node = new GridNode();
        node.Create(ref floorPrefab, new Vector3(2, 0, 3), Quaternion.identity);
        Renderer floor = node._floorObj.renderer;
        Assert.Equal(new Vector3(2, 0, 3), node._floorObj.transform.position);

        // the first colour added is the one shown and the one a shift goes back to
        node.AddTexture(ref red, true);
        node.AddTexture(ref blue, false);
        Assert.Same(red, floor.material.mainTexture);
        node.ApplyTexture((node._currentTexture + 1) % node._numTextures);
        Assert.Same(blue, floor.material.mainTexture);
        Assert.Equal("TxCatacombFloorBlue", node._textureID[node._currentTexture]);
        node.ApplyTexture(0);
        Assert.Same(red, floor.material.mainTexture);

        // a hidden floor (the maze's closed exit) shows again when asked
        node.SetVisibility(ref node._floorObj, false);
        Assert.False(node.GetVisibility(ref node._floorObj));
        node.SetVisibility(ref node._floorObj, true);
        Assert.True(node.GetVisibility(ref node._floorObj));

        // an item from the resources stands on the floor until it is taken
        node.AddItem("PfCaveCollectGood", null, false, true);
        Assert.Equal("PfCaveCollectGood(Clone)", node._itemObj.name);
        Assert.Equal(new Vector3(2, 0, 3), node._itemObj.transform.position);
        Assert.True(node.GetVisibility(ref node._itemObj));
        GameObject item = node._itemObj;
        node.ClearItem();
        PlayerLoop.RunFrame();
        Assert.Null(node._itemObj);
        Assert.True(item == null);
    }
}
