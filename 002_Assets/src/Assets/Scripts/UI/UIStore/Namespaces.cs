// Imported by StoreNotice.cs; no type of it is used.
namespace Network
{
}
