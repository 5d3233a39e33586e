// Stand-in for the Yandex AppMetrica SDK (AppMetrica and its config, revenue and receipt types; the game holds the SDK's
// ConfigUpdateHandler and YandexAppMetricaRequestDeviceIDError): never activated here, it records what it is sent.
using System.Collections.Generic;

public struct YandexAppMetricaConfig
{
    public string ApiKey;
    public YandexAppMetricaConfig(string apiKey) { ApiKey = apiKey; }
}

public class YandexAppMetricaReceipt
{
    public string Data;
    public string Signature;
    public string TransactionID;
}

public class YandexAppMetricaRevenue
{
    public double Price;
    public string Currency;
    public string ProductID;
    public int? Quantity;
    public string Payload;
    public YandexAppMetricaReceipt Receipt;
    public YandexAppMetricaRevenue(double price, string currency) { Price = price; Currency = currency; }
}

public class AppMetrica
{
    public static AppMetrica Instance { get; } = new AppMetrica();

    // The configuration it was activated with; null, since nothing here activates it.
    public YandexAppMetricaConfig? ActivationConfig { get; private set; }

    readonly List<object> m_reports = new List<object>();
    // The latest reports, oldest first (at most 500): event and error name/value pairs, and revenues.
    public IReadOnlyList<object> Reports { get { return m_reports; } }

    void Record(object report) { if (m_reports.Count >= 500) m_reports.RemoveAt(0); m_reports.Add(report); }

    public void ReportEvent(string message, IDictionary<string, object> parameters)
    {
        Record(new KeyValuePair<string, object>(message, parameters == null ? null : new Dictionary<string, object>(parameters)));
    }

    public void ReportError(string condition, string stackTrace) { Record(new KeyValuePair<string, object>(condition, stackTrace)); }

    public void ReportRevenue(YandexAppMetricaRevenue revenue) { Record(revenue); }
}
