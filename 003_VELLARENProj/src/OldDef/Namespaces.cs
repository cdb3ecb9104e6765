// In-house libraries of the old desktop tool that RoleConfig.cs and ItemRes.cs import; no type of theirs is used.
namespace ExceptionHelper
{
}

namespace GALREDEX.MapBase
{
}
