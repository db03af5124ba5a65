namespace Obsavio.DCAgent
{
  /// <summary>
  /// Group lookups in the directory of one ADProfile.
  /// </summary>
  public class DirectoryServices
  {
    readonly ADProfile _profile;

    public DirectoryServices(ADProfile profile)
    {
      _profile = profile;
    }
  }
}
