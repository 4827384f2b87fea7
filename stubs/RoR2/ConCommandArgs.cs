// Stand-in for the game (RoR2)'s RoR2.ConCommandArgs: the members the mod calls, not the real library.
using System.Collections.Generic;
using System.Globalization;

namespace RoR2
{
    // A command's words after its name, and who sent it. A missing or unreadable argument throws ConCommandException.
    public struct ConCommandArgs
    {
        public List<string> userArgs;
        public NetworkUser sender;
        public string commandName;

        public int Count => userArgs != null ? userArgs.Count : 0;

        public string this[int i] => userArgs[i];

        public CharacterMaster senderMaster => sender ? sender.master : null;

        public CharacterBody senderBody => sender ? sender.GetCurrentBody() : null;

        public void CheckArgumentCount(int count)
        {
            if (Count < count) throw new ConCommandException(count + " argument(s) required, " + Count + " argument(s) provided.");
        }

        public string GetArgString(int index)
        {
            CheckArgumentCount(index + 1);
            return userArgs[index];
        }

        public int GetArgInt(int index)
        {
            if (!int.TryParse(GetArgString(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                throw new ConCommandException("Argument " + index + " must be an integer.");
            return value;
        }

        public float GetArgFloat(int index)
        {
            if (!float.TryParse(GetArgString(index), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                throw new ConCommandException("Argument " + index + " must be a number.");
            return value;
        }

        public bool GetArgBool(int index)
        {
            string text = GetArgString(index);
            if (int.TryParse(text, out int number)) return number != 0;
            if (bool.TryParse(text, out bool value)) return value;
            throw new ConCommandException("Argument " + index + " must be a boolean.");
        }
    }

    public class ConCommandException : System.Exception
    {
        public ConCommandException(string message) : base(message) { }
    }
}
