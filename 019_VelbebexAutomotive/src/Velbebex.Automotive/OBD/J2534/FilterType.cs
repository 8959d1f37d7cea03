/*
 * J2534 message filter kinds with fixed uint codes. The two trigger variants are 0x10000000 added
 * to 5 and 6.
 */
namespace Velbebex.Automotive.OBD.J2534;

public enum FilterType : uint
{
    PassFilter = 0x00000001,

    BlockFilter = 0x00000002,

    FlowControlFilter = 0x00000003,

    PassFilterWithTrigger = 0x10000005,

    BlockFilterWithTrigger = 0x10000006
}
