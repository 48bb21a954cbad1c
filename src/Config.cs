/// <summary>
/// Holds one constant JSON command that tells the Teacher actor to say "Correct answer".
/// </summary>
public class Config
{
    public const string TeacherText =
          "{\"action\":\"Talk\",\"actor\":\"Teacher\",\"actionparams\":{ \"content\":{\"language\" : \"en_US\",\"text\" : \"Correct answer\"} },\"isSynchronise\":false}";

}
