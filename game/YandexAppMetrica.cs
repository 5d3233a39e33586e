/*
 * Callback type for config updates and the error kinds for a device id request.
 */
using UnityEngine;

public delegate void ConfigUpdateHandler(YandexAppMetricaConfig config);

public enum YandexAppMetricaRequestDeviceIDError
{
	UNKNOWN,
	NETWORK,
	INVALID_RESPONSE
}
