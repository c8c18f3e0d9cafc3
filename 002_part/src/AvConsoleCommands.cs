/*
 * Registers six avatar debug commands with UiConsole when this component starts. Each command is a
 * private nested UiConsole.Command: its constructor passes the console name to the base class, and
 * its Execute reports either the outcome or an ERROR line through UiConsole.WriteLine. The
 * teleport commands run their checks in a fixed order: arguments present, AvAvatar.pObject set,
 * then the target found. They stop at the first check that fails. Moving and reading the avatar go
 * through AvAvatar, while the save and clear commands only call AvatarData and report that they
 * ran.
 */
using UnityEngine;

public class AvConsoleCommands : MonoBehaviour
{
    private void Start()
    {
        // Registration happens in Start, so none of these commands can be typed until this
        // component has started in a scene.
        UiConsole.AddCommand(new TeleportAvatarToNPC());
        UiConsole.AddCommand(new TeleportAvatarToObject());
        UiConsole.AddCommand(new TeleportAvatarToPosition());
        UiConsole.AddCommand(new GetAvatarPosition());
        UiConsole.AddCommand(new SaveAvatarData());
        UiConsole.AddCommand(new ClearAvatarParts());
    }

    /// <summary>
    /// Teleports the avatar beside an NPC, resolved by NPCManager.FindNPC from the first argument;
    /// any further arguments are ignored.
    /// </summary>
    private class TeleportAvatarToNPC : UiConsole.Command
    {
        public TeleportAvatarToNPC()
            : base("Teleport Avatar To NPC")
        { }

        public override string Help()
        {
            return "Teleport Avatar To NPC <npc object name>";
        }

        public override void Execute(string[] args)
        {
            // Each failed check writes exactly one ERROR line and leaves the avatar where it was.
            if (args != null)
            {
                if (args.Length > 0)
                {
                    if (AvAvatar.pObject != null)
                    {
                        GameObject obj = NPCManager.FindNPC(args[0]);
                        if (obj != null)
                        {
                            // A false result means the NPC was found but no position next to it
                            // was returned. The success message reads the avatar's new position
                            // back from AvAvatar rather than using the NPC's position.
                            if (AvAvatar.TeleportToNPC(obj, true))
                            {
                                UiConsole.WriteLine("Avatar teleported to " + AvAvatar.GetPosition().ToString());
                            }
                            else
                            {
                                UiConsole.WriteLine("ERROR: Can't find valid position near " + args[0]);
                            }
                        }
                        else
                        {
                            UiConsole.WriteLine("ERROR: Can't find " + args[0]);
                        }
                    }
                    else
                    {
                        UiConsole.WriteLine("ERROR: Avatar not found");
                    }
                }
                else
                {
                    UiConsole.WriteLine("ERROR: NPC name arg is missing");
                }
            }
            else
            {
                UiConsole.WriteLine("ERROR: No agruments");
            }
        }
    }

    /// <summary>
    /// Unlike the NPC command, the target is looked up by scene object name with GameObject.Find,
    /// and an optional second argument sets the distance.
    /// </summary>
    private class TeleportAvatarToObject : UiConsole.Command
    {
        public TeleportAvatarToObject()
            : base("Teleport Avatar To Object")
        { }

        public override string Help()
        {
            return "Teleport Avatar To Object <object name> [<distance>]";
        }

        public override void Execute(string[] args)
        {
            if (args != null)
            {
                if (args.Length > 0)
                {

                    if (AvAvatar.pObject != null)
                    {
                        GameObject obj = GameObject.Find(args[0]);
                        if (obj != null)
                        {
                            // The distance stays 0 when only a name is given. For example,
                            // "Teleport Avatar To Object Tree 2.5" passes "2.5" through
                            // ParseForNumber<float> to get 2.5.
                            float distance = 0.0f;
                            if (args.Length > 1)
                            {
                                distance = UtStringUtil.ParseForNumber<float>(args[1]);
                            }
                            Vector3 pos = new Vector3();
                            // FindPosNextToObject fills pos by reference; pos is only used when
                            // the call returns true.
                            if (UtUtilities.FindPosNextToObject(ref pos, obj, distance))
                            {
                                AvAvatar.TeleportTo(pos);
                                // After the move, the avatar is rotated so that it faces the
                                // target object.
                                AvAvatar.pObject.transform.LookAt(obj.transform);
                                UiConsole.WriteLine("Avatar teleported to " + pos.ToString());
                            }
                            else
                            {
                                UiConsole.WriteLine("ERROR: Can't find valid position near " + args[0]);
                            }
                        }
                        else
                        {
                            UiConsole.WriteLine("ERROR: Can't find " + args[0]);
                        }
                    }
                    else
                    {
                        UiConsole.WriteLine("ERROR: Avatar not found");
                    }
                }
                else
                {
                    UiConsole.WriteLine("ERROR: No agruments");
                }
            }
            else
            {
                UiConsole.WriteLine("ERROR: No agruments");
            }
        }
    }

    /// <summary>
    /// Expects the whole position as one comma-separated token in its first argument.
    /// </summary>
    private class TeleportAvatarToPosition : UiConsole.Command
    {
        public TeleportAvatarToPosition()
            : base("Teleport Avatar To Position")
        { }

        public override string Help()
        {
            return "Teleport Avatar To Position <float>,<float>,<float>";
        }

        public override void Execute(string[] args)
        {
            if (args != null)
            {
                if (args.Length > 0)
                {

                    if (AvAvatar.pObject != null)
                    {
                        string[] pos = args[0].Split(',');
                        // Only exactly three parts are accepted. For example, "1,2,3" becomes (1,
                        // 2, 3), while "1,2" or "1,2,3,4" prints the format error.
                        if (pos.Length == 3)
                        {
                            Vector3 vec = new Vector3(
                            UtStringUtil.ParseForNumber<float>(pos[0]),
                            UtStringUtil.ParseForNumber<float>(pos[1]),
                            UtStringUtil.ParseForNumber<float>(pos[2]));

                            AvAvatar.TeleportTo(vec);
                            UiConsole.WriteLine("Avatar teleported to " + vec.ToString());
                        }
                        else
                        {
                            UiConsole.WriteLine("ERROR: Position must be defined as <float>,<float>,<float> with no spaces");
                        }
                    }
                    else
                    {
                        UiConsole.WriteLine("ERROR: Avatar not found");
                    }
                }
                else
                {
                    UiConsole.WriteLine("ERROR: No agruments");
                }
            }
            else
            {
                UiConsole.WriteLine("ERROR: No agruments");
            }
        }
    }

    /// <summary>
    /// Takes no arguments and has no Help override; it only prints the avatar's current position.
    /// </summary>
    private class GetAvatarPosition : UiConsole.Command
    {
        public GetAvatarPosition()
            : base("Get Avatar Position")
        { }

        public override void Execute(string[] args)
        {
            if (AvAvatar.pObject != null)
            {
                UiConsole.WriteLine("Avatar position " + AvAvatar.GetPosition().ToString());
            }
            else
            {
                UiConsole.WriteLine("ERROR: Avatar not found");
            }
        }
    }

    private class ClearAvatarParts : UiConsole.Command
    {
        public ClearAvatarParts()
            : base("Clear Avatar Parts")
        { }

        public override void Execute(string[] args)
        {
            // Runs without checking for an avatar object, unlike the teleport and position
            // commands.
            AvatarData.Clear();
            UiConsole.WriteLine("Avatar parts cleared");
        }
    }

    private class SaveAvatarData : UiConsole.Command
    {
        public SaveAvatarData()
            : base("Save Avatar Data")
        { }

        public override void Execute(string[] args)
        {
            AvatarData.Save();
            // The reply confirms only that the save was called; nothing here checks whether the
            // save succeeded.
            UiConsole.WriteLine("Save avatar data request posted.");
        }
    }

}
