using UnityEngine;
using GarvaRel;

namespace Polymer
{
	/// <summary>
	/// Zone constants run from 0 to 2. Every privacy status member sets its number explicitly, so
	/// reordering members keeps the values. A status that was never assigned reads as Unkown, which
	/// is 0.
	/// </summary>
	public class UPConstant
	{
        /// <summary>
        /// 海外SDK
        /// </summary>
        public const int SDKZONE_FOREIGN = 0;
        /// <summary>
        /// 中国地区SDK
        /// </summary>
        public const int SDKZONE_CHINA = 1;
        /// <summary>
        /// 自动根据服务器配置
        /// </summary>
        public const int SDKZONE_AUTO = 2;

        /// <summary>
        /// 允许访问某些高隐私性信息接口的状态
        /// 必须遵循《游戏安全技术标准》3.3.4.13 3.3.4.15 3.3.8.6：
        /// 3.3.4.13 在获得用户明确同意后，游戏产品才能开始收集手机识别码、MAC地址、IP地址、账户名等高隐私性信息，DAU低于20万的游戏除外；
        /// 3.3.4.15 游戏产品在收集高隐私性信息时（如MAC地址、IP地址和设备识别码等），应默认采取非明确提示方式，且不能通过明确提示的授权流程获取高隐私性信息；
        /// 3.3.8.6 在游戏进行高隐私信息权限申请时，必须在用户同意的情况下才可以进入（或继续）登录流程
        /// 注意：只适用于内部SDK，外部SDK不需使用
        /// </summary>
        public enum UPAccessPrivacyInfoStatusEnum
        {
            /// <summary>
            /// 未设置
            /// </summary>
            UPAccessPrivacyInfoStatusUnkown = 0,
            /// <summary>
            /// 用户统一隐私保护政策
            /// </summary>
            UPAccessPrivacyInfoStatusAccepted = 1,
            /// <summary>
            /// 业务自行定义的隐私保护政策
            /// </summary>
            UPAccessPrivacyInfoStatusDefined = 2,
            /// <summary>
            /// 获取隐私保护政策失败
            /// </summary>
            UPAccessPrivacyInfoStatusFailed = 3
        }
    }
}
