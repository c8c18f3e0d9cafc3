using UnityEngine;

/// <summary>
/// Registers the "Inventory" debug console command when the component starts.
/// </summary>
public class InventoryConsole : MonoBehaviour 
{
	
	// Use this for initialization
	void Start ()
	{
		UiConsole.AddCommand(new Inventory());
	}
	
	// Inventory command
	// will add or remove objects from AvAvatar's inventory.
	// The amount added or removed is equal to the amount in the Object Defintion
	private class Inventory : UiConsole.Command
	{
		// Constructor
		public Inventory() : base("Inventory") {}

		// Help
		public override string Help()
		{
			return "Inventory <all | clear | save | objectname (with bundle)>";
		}
		
		// Execute
		public override void Execute(string[] args)
		{	
			if (args != null && args.Length > 0)
			{
				if(args[0] == "all")
				{
					// Walks every global listing record. An item is added only if it has non-empty
					// inventory data and is not GenericPlant.
					for (UtData.Record record = new UtData.Record(CoGlobalListing.pData, CoGlobalListing.pContainer); record.Exists(); record++)
					{
						// Get Object Name
						string inventoryObj = record.GetValue<string>("tfObjectNsName");
						
						// Get Inventory space
						UtData inventoryData = record.GetValue<UtData>("tsInventory");
						
						// make sure its not a generic plant
						if (inventoryData != null && inventoryData.GetRecordCount(null) != 0 && inventoryObj != "GenericPlant")
							InventoryData.AddItem( inventoryObj ); // Add Item
					}
					
					UiConsole.WriteLine("- all items added." );
				}
				else if (args[0] == "clear")
				{
					InventoryData.Clear();
					UiConsole.WriteLine("- inventory cleared.");
				}
				else if (args[0] == "save")
				{
					InventoryData.Save();
					UiConsole.WriteLine("- inventory saved.");
				}
				else
				{
					// Any other first word is passed to AddItem as an object name. Words after the
					// first are ignored.
					InventoryData.AddItem( args[0] );
					UiConsole.WriteLine(args[0] + " added.");
				}
			}
			else
			{
				// Reached when the command has no arguments.
				UiConsole.WriteLine("- inventory failed.");
			}
		}
	}

}
