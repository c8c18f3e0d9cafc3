/*
 * A debug input handler that does nothing unless the static mEnabled is set. Each frame it polls
 * controller 0, plus matching keys in the editor, and runs at most one action on a button release,
 * checked in order: memory report, forced save, then the inventory fill.
 */
using UnityEngine;

public class WiiMemoryStatus : MonoBehaviour
{
  public static bool mEnabled = false;

  void Update()
  {
    if(mEnabled == true)
    {
      WiiRemote data = WiiInput.GetControllerState((uint)0);
  
      // Write memory allocation report (on 1 button)
      if(data.GetButtonUp(WiiButton.One) || (Application.isEditor == true &&
        Input.GetKeyUp("2") == true))
      {
        WiiPerf.WriteMemoryAllocationInfo();
      }

      // Force save record part 2 (on C button)
      else if(data.GetButtonUp(WiiButton.C) || (Application.isEditor == true &&
        Input.GetKeyUp("c") == true))
      {
        WiiFrameUpdate.ForcedSaveRecord2();
      }

      else if(data.GetButtonUp(WiiButton.Up) || (Application.isEditor == true &&
        Input.GetKeyUp("i") == true))
      {
        // Walks every global listing record from index 0 and adds each object name whose inventory
        // table has records, skipping GenericPlant.
        for(UtData.Record r = new UtData.Record(CoGlobalListing.pData,
          CoGlobalListing.pContainer, 0); r.Exists(); r++)
        {
          string objectName = r.GetValue<string>("tfObjectNsName");
          UtData lInventoryData = r.GetValue<UtData>("tsInventory");

          if(lInventoryData != null && lInventoryData.GetRecordCount() != 0 &&
            objectName != "GenericPlant")
          {
            InventoryData.AddItem(objectName);
          }
        }
      }
    }
  }
}
