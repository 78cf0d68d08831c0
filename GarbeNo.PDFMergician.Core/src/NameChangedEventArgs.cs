/*
 * Holds a read-only name, fixed at construction; only code in this assembly can create one.
 */
namespace GarbeNo.PDFMergician.Core
{
    public class NameChangedEventArgs
    {
        string name;

        internal NameChangedEventArgs(string name)
        {
            this.name = name; 
        }

        public string Name
        {
            get { return name; }
        }
    }
}
