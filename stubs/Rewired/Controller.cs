// Stand-in for Rewired.Controller (Rewired input plug-in): one input device, known by type, id and name; it reports no input.
namespace Rewired
{
    public class Controller
    {
        internal Controller(ControllerType type, string name, string tag)
        {
            this.type = type;
            this.name = name;
            this.tag = tag;
        }

        public int id { get; internal set; }

        public string name { get; }

        public ControllerType type { get; }

        public bool isConnected { get; internal set; }

        internal string tag { get; }
    }
}
