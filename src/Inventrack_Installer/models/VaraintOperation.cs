/*
 * Lists the installer's variant operations: new install, update or repair.
 */
namespace Inventrack_Installer.models {
    internal enum VaraintOperation { NewInstall,Update,Repair}
}
