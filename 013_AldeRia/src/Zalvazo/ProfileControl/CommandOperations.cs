using System.Collections.Generic;
using BraveRia;
using BraveRia.Schema.SD;
using Action = BraveRia.Schema.SD.Action;

namespace Zalvazo.ProfileControl
{
    /// <summary>
    /// The simple form of a key command, the one its in-place editor shows: the press block holds
    /// the presses, nothing repeats, and the release block lets go of every key and mouse button
    /// pressed, last pressed first.
    /// </summary>
    public static class CommandOperations
    {
        public static bool IsSimpleCommand(CommandAction command)
        {
            foreach (Base obj in command)
            {
                ActionBlock block = obj as ActionBlock;
                if (block == null)
                    continue;
                foreach (Event evt in block)
                {
                    Action action = evt as Action;
                    bool release = action != null && IsPaired(action) && action.Value == 0;
                    if (block.BlockType == ActionBlock.EnumBlockType.KeyRepeat
                        || (block.BlockType == ActionBlock.EnumBlockType.KeyPress && (action == null || release))
                        || (block.BlockType == ActionBlock.EnumBlockType.KeyRelease && !release))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the releases out of the command's press block and replaces its release block with
        /// one that releases what the press block presses.
        /// </summary>
        public static void SimplifyBlock(CommandAction command)
        {
            ActionBlock press = null;
            List<Base> releases = new List<Base>();
            foreach (Base obj in command)
            {
                ActionBlock block = obj as ActionBlock;
                if (block == null)
                    continue;
                if (block.BlockType == ActionBlock.EnumBlockType.KeyPress && press == null)
                    press = block;
                else if (block.BlockType == ActionBlock.EnumBlockType.KeyRelease)
                    releases.Add(block);
            }
            if (press == null)
                return;
            foreach (Base block in releases)
                block.Parent = null;

            List<Action> pressed = new List<Action>();
            List<Base> released = new List<Base>();
            foreach (Event evt in press)
            {
                Action action = evt as Action;
                if (action != null && IsPaired(action))
                {
                    if (action.Value == 0)
                        released.Add(action);
                    else
                        pressed.Add(action);
                }
            }
            foreach (Base action in released)
                action.Parent = null;

            ActionBlock release = ActionBlock.CreateNode(command);
            release.BlockType = ActionBlock.EnumBlockType.KeyRelease;
            release.PlaybackType = ActionBlock.EnumPlaybackType.Macro;
            List<string> done = new List<string>();
            for (int i = pressed.Count - 1; i >= 0; i--)
            {
                Action action = pressed[i];
                string key = action.DeviceType + ":" + action.Page + ":" + action.Usage;
                if (done.Contains(key))
                    continue;
                done.Add(key);
                Action up = Action.CreateNode(release);
                up.DeviceType = action.DeviceType;
                up.Page = action.Page;
                up.Usage = action.Usage;
                up.Value = 0;
            }
        }

        /// <summary>
        /// Keys and mouse buttons come as a press and a release; wheel, moves and hot keys do not.
        /// </summary>
        static bool IsPaired(Action action)
        {
            return action.DeviceType == Event.EnumDeviceType.Keyboard
                || (action.DeviceType == Event.EnumDeviceType.Mouse && action.Page == 9);
        }
    }
}
