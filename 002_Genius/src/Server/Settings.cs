namespace Server
{
    /// <summary>
    /// User settings. working_dir holds the config, the project, downloads and the log; a relative
    /// path is taken from the current directory.
    /// </summary>
    public sealed class Settings
    {
        private static readonly object _padlock = new object();
        private static Settings _default = null;

        public string working_dir { get; set; } = "./working";

        private Settings()
        {
        }

        public static Settings Default
        {
            get
            {
                if (_default == null)
                {
                    lock (_padlock)
                    {
                        if (_default == null)
                        {
                            _default = new Settings();
                        }
                    }
                }
                return _default;
            }
        }
    }
}
