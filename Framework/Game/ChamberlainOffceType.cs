/// <summary>
/// BenefitOffice 0, DebuffOffice 1, Lord 2; BenefitOffice is the default.
/// </summary>
public enum ChamberlainOffceType
{
    BenefitOffice,
    DebuffOffice,
    Lord
}
