/*
 * Holds a puzzle scroll's picture ID, name and description, each starting as an empty string;
 * Puzzle writes them as three separate Hashtable keys and rebuilds them on load.
 */
namespace Quests
{
    public class PuzzleScroll
    {
        private string m_pictureID = string.Empty;
        private string m_name = string.Empty;
        private string m_description = string.Empty;

        public string PictureID
        {
            get { return m_pictureID; }
            set { m_pictureID = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
    }
}
