// Imported by Loading.cs and LevelAccomplishReward.cs; no type of them is used.
namespace SPacket
{
}

namespace CEvent
{
}
