// Lower value, higher rank (callers compare with <=).
public enum SociatyPositionType
{
    President = 1,
    Vice_President,
    Elite,
    Normal
}
