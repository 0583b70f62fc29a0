/// <summary>
/// Declares only one crate kind, common, given the value 1.
/// </summary>
public enum CrateType
{
    common = 1
}
