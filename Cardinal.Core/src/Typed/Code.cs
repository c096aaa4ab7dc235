/*
 * Internal byte-backed type tags, each member fixed to one byte value.
 */
namespace Cardinal.Core.Typed;

enum Code : byte
{
    Text = 0,
    Bytes = 1,
    Uint = 2,
    Int = 3,
    Bool = 4,
    Ref = 5,
    Kind = 6,
    Scalar = 7,
    List = 8,
    Record = 9,
}
