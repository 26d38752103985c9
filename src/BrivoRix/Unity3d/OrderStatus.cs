namespace BrivoRix.Unity3d
{
	/// <summary>
	/// Stages of one purchase order, from preparation through SDK and server checks.
	/// </summary>
	public enum OrderStatus
	{
		OS_PREPARING,//购买准备中, 任何信息未上传SDK
		OS_SDK_CHECKING,//SDK正在检测订单信息
		OS_SDK_CHECK_OK,
		OS_SDK_CHECK_ERR,
		OS_GS_CHECKING,//SDK检测订单完成, 开始校验GsOrder
		OS_GS_CHECK_OK,//GsOrder的Sign校验结果合法
		OS_GS_CHECK_ERR,//GsOrder的Sign校验结果非法
		OS_WRONG_PRODUCT_ID,
	}
}
