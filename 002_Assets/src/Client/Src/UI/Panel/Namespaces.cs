// Imported by CampPVP/UIRoleInAbysmMain.cs, CampPVP/UIRoleInAbysmSelect.cs and Elements/NewUIElements/UIRoleInPVP.cs; no type of it is used.
namespace Module.Log
{
}
