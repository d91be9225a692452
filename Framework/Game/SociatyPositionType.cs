// Lower value, higher rank (callers compare with <=; the head is 0: SociatyInfoWindow's BtnExit, MonarchModel). The numbers of SociatySystemPositionConfig's rows: 0 团长, 1 副团长, 2-5 精英, 6 成员.
public enum SociatyPositionType
{
    President = 0,
    Vice_President = 1,
    Elite = 2,
    Normal = 6
}
