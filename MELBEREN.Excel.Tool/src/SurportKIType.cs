/*
 * Three graded levels, Well, Weak and Bad, with default underlying values 0, 1 and 2.
 */
namespace MELBEREN.Excel.Tool
{
    internal enum SurportKIType
    {
        Well,
        Weak,
        Bad,

    }
}
