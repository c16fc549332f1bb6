/*
 * Holds server storage sizes as strings and a maintenance-mode flag.
 */
namespace garsaro.shared {
  public class ServerInfo {
    public string TotalSize;
    public string TotalSpaceAssigned;
    public bool Maintenance;
  }
}
