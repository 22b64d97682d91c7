namespace Melraria.Utils.BookmarkExporter
{
  public enum AssociationLevel
  {
    AllMachine,
    AllEffective,
    AllUser,
  }

  public enum AssociationType
  {
    Fileextension,
    UrlProtocol,
    StartMenuClient,
    MimeType
  }
}
