// "Types" in this part is the Types namespace of DeviceDriverAccess (written "Types::" in the
// original C++/CLI sources).
global using Types = DeviceDriverAccess.Types;
