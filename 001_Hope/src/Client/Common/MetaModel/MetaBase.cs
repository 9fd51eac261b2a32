/*
 * Base metadata with read-write id, name and desc properties over private fields; ActivityMeta and
 * AnimalMeta derive from it.
 */
namespace Hope.Client.Common.MetaModel
{
    public class MetaBase
    {
        private int id;
        private string name;
        private string desc;

        public int Id
        {
            get => id;
            set => id = value;
        }

        public string Name
        {
            get => name;
            set => name = value;
        }

        public string Desc
        {
            get => desc;
            set => desc = value;
        }
    }
}
