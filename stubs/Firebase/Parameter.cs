// Stand-in for Firebase Analytics' Parameter: one named value of a logged event.
namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string Name { get; private set; }
        internal string Value { get; private set; }

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }
}
