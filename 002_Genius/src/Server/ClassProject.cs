namespace Server
{
    /// <summary>
    /// A project on the server: its folder and the main script inside it.
    /// </summary>
    public class ClassProject
    {
        public string ProjectPath { get; private set; }
        public string ScriptFile { get; private set; }

        public ClassProject(string ProjectPath, string ScriptFile)
        {
            this.ProjectPath = ProjectPath;
            this.ScriptFile = ScriptFile;
        }
    }
}
