/*
 * Bill form plugin that opens the invoice-cloud image home page through FPYApiHelper.OpenHomeUrl
 * when the button keyed FBtnImageScan is clicked.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Util;
using Kingdee.BOS.Workflow.ImageCenter.FPY.Service;
using System.ComponentModel;

namespace Kingdee.BOS.Workflow.ImageCenter.FPY
{
    /// <summary>
    /// 业务系统插件
    /// </summary>
    [Description("共享中心-发票云影像扫描")]
    [HotUpdate]
    public class FPYImageScanPlugIn : AbstractBillPlugIn
    {
        /// <summary>
        /// 界面按钮事件
        /// </summary>
        /// <param name="e">事件对象</param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The base handler runs for every button before the key is checked.
            base.ButtonClick(e);
            // The key match ignores case.
            if (StringUtils.EqualsIgnoreCase(e.Key, "FBtnImageScan"))
            {
                FPYApiHelper.OpenHomeUrl(this.Context, this.View);
            }
        }
    }
}
