// AUTO-GENERATED FILE. DO NOT EDIT.

namespace BuildInfos
{
  public class BuildInfo
  {
    public const string BUILD_TIMESTAMP = "__BUILD_TIMESTAMP__";
  }
}
