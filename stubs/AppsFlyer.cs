// Stand-in for the AppsFlyer attribution plug-in (global AppsFlyer class): keeps what it was given, sends nothing.
public static class AppsFlyer
{
    public static string currencyCode { get; private set; }
    public static string customerUserID { get; private set; }

    public static void setCurrencyCode(string currencyCode)
    {
        AppsFlyer.currencyCode = currencyCode;
    }

    public static void setCustomerUserID(string customerUserID)
    {
        AppsFlyer.customerUserID = customerUserID;
    }
}
