/*
 * Defines cover page types on top of Page; the front and back covers add no members and differ
 * only by type, with each constructor passing its arguments unchanged to Page.
 */
namespace GarbeNo.PDFMergician.Core
{
    /// <summary>
    /// Being abstract, CoverPage is never created directly; only a front or back cover can be.
    /// </summary>
    public abstract class CoverPage : Page
    {
        public CoverPage()
            : base()
        { }

        public CoverPage(string path, int index)
            : base(path, index)
        { }
    }

    public class BackCoverPage : CoverPage
    {
        public BackCoverPage()
            : base()
        { }

        public BackCoverPage(string path, int index)
            : base(path, index)
        { }
    }    

    public class FrontCoverPage : CoverPage
    {        
        public FrontCoverPage()
            : base()
        { }

        public FrontCoverPage(string path, int index)
            : base(path, index)
        { }
    }    
}
