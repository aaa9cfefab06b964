/// <summary>
/// Where the VIP panel was opened from. The value is VIPPanel's event index (the flag of
/// Facade.ShowVipPanel): 0 is the home page, 201.
/// </summary>
public enum PayType
{
    Homepage = 0
}
