// Stand-in for the game (RoR2)'s RoR2.ConCommandArgs: the members the mod calls, not the real library.
using System.Collections.Generic;
using System.Globalization;

namespace RoR2
{
    // A command's words after its name. A missing or unreadable argument throws ConCommandException.
    public struct ConCommandArgs
    {
        internal List<string> userArgs;

        public int Count => userArgs != null ? userArgs.Count : 0;

        public string this[int i] => userArgs[i];

        private void CheckArgumentCount(int count)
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
    }

    public class ConCommandException : System.Exception
    {
        public ConCommandException(string message) : base(message) { }
    }
}
