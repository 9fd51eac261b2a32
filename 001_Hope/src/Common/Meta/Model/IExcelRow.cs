/*
 * Contract for a row type that loads itself from an Excel reader, then inserts.
 */
using ExcelDataReader;

namespace Hope.Common.Meta.Model
{
    public interface IExcelRow
    {
        void LoadFromReader(IExcelDataReader reader, System.Action<string> log);

        bool Insert();
    }
}
