using UnityEngine;

/// <summary>
/// SubGrid's other half: its engine base, and the upkeep of the highlighted and flashing cells
/// that SubGrid.cs counts in _nbHilited and _nbFlashing.
/// </summary>
public partial class SubGrid : MonoBehaviour
{
	/// <summary>
	/// Runs each Tick while any cell is highlighted or flashing: flashing cells step on, and
	/// highlights whose time is up go off. Highlights set with no time limit stay.
	/// </summary>
	public void CheckHiLiteTimer() {
		float now = Time.time*1000;
		for (int y=0; y<_gridHeight; y++) {
			for (int x=0; x<_gridWidth; x++) {
				GridNode gm = _gridArray[x,y];
				if (gm == null) {
					continue;
				}
				if (gm._flashStateHL) {
					flashUpdate(ref gm);
				}
				else if (gm._hiLiteSet && gm._hiLiteTimer > 0 && now >= gm._hiLiteTimer) {
					SetHiLiteEnable(ref gm,false,0);
				}
			}
		}
	}

	/// <summary>
	/// Turns every highlight and flash in the room off, whatever its time.
	/// </summary>
	public void ResetHiLitedGrids() {
		if (_gridArray == null) {
			return;
		}
		for (int y=0; y<_gridHeight; y++) {
			for (int x=0; x<_gridWidth; x++) {
				GridNode gm = _gridArray[x,y];
				if (gm == null || gm._floorObj == null) {
					continue;
				}
				if (gm._flashStateHL) {
					gm._flashStateHL = false;
					gm._flashHiLiteSet = false;
					SetHiLiteOff(ref gm);
				}
				if (gm._hiLiteSet) {
					SetHiLiteEnable(ref gm,false,0);
				}
			}
		}
		_nbHilited = 0;
		_nbFlashing = 0;
	}
}
