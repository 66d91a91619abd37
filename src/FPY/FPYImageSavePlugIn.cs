/*
 * Pushes each bill saved in this operation to the invoice-cloud image system once the operation's
 * transaction has ended. It then writes one interface log per pushed bill. The site URL, client
 * key, client code and the current user's phone are read once per call and shared by every entity
 * in the loop. For each new entity it builds push info from the bill, serializes a copy as the
 * logged request, calls FPYApiHelper.ErpBillPush and saves the outcome.
 */
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Msg;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Workflow.ImageCenter.FPY.Service;
using Kingdee.BOS.Workflow.Models.EnumStatus.ShareCenter;
using Kingdee.BOS.Workflow.Models.ShareCenter;
using Kingdee.BOS.Workflow.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Script.Serialization;

namespace Kingdee.BOS.Workflow.ImageCenter.FPY
{
    /// <summary>
    /// 业务系统插件
    /// </summary>
    [Description("共享中心-发票云影像扫描")]
    [HotUpdate]
    public class FPYImageSavePlugIn : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 操作结束
        /// </summary>
        /// <param name="e">结束操作事务性参数</param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            if (!ShareCenterServiceHelper.IsFPYImageSystemEnable(this.Context))
            {
                return;
            }

            var cloudUrl = Convert.ToString(ServiceFactory.GetService<ISystemParameterService>(Context).GetParamter(Context, 0, 0, "ASC_SysParameter", "FImageWebSite", 0));
            var clientKey = Convert.ToString(ServiceFactory.GetService<ISystemParameterService>(Context).GetParamter(Context, 0, 0, "ASC_SysParameter", "FImageClientKey", 0));
            var clientCode = Convert.ToString(ServiceFactory.GetService<ISystemParameterService>(Context).GetParamter(Context, 0, 0, "ASC_SysParameter", "FImageClientCode", 0));

            List<PhoneInfo> phoneInfos = ServiceFactory.GetUserService(Context).GetUsePhoneById(Context, new List<string>() { Context.UserId.ToString() });
            // Takes the first non-empty phone among the user's records; if there is none, phone is
            // null and is still sent and logged.
            string phone = phoneInfos.Select(r => r.Phone).FirstOrDefault(r => !string.IsNullOrEmpty(r));

            foreach (var dataEntity in e.DataEntitys)
            {
                string msg = "";
                // 请求数据
                string postData = "";
                // 返回结果
                string result = "";
                try
                {
                    // An entity loaded from the database is not pushed, and because the continue
                    // leaves the loop body before the log is built, it also gets no log entry.
                    if (dataEntity.DataEntityState.FromDatabase)
                    {
                        continue;
                    }
                    // A missing field value makes ToString throw; the outer catch turns that into
                    // the logged message, with postData still empty.
                    string billNo = dataEntity["BillNo"].ToString();
                    string fromdbid = dataEntity["ObjectTypeId_Id"].ToString();
                    string pkValue = dataEntity["ObjectKeyValue"].ToString();
                    var fpyBillPushInfo = ShareCenterServiceHelper.GetFPYBillPushInfoByBill(this.Context, fromdbid, pkValue, billNo);
                    postData = new JavaScriptSerializer().Serialize(new
                    {
                        u = Context.UserName,
                        p = phone,
                        fpyInfo = fpyBillPushInfo
                    });
                    // The inner try keeps an API failure apart from a failure while preparing the
                    // request, so postData is still logged for failed calls.
                    try
                    {
                        FPYApiResult apiResult = new FPYApiHelper(cloudUrl)
                            .ErpBillPush(clientCode, clientKey, Context.UserName, phone, fpyBillPushInfo);
                        result = new JavaScriptSerializer().Serialize(apiResult);
                    }
                    catch (Exception err)
                    {
                        // The API error text is stored as a JSON string, quotes included, unlike
                        // the raw message stored by the outer catch.
                        msg = new JavaScriptSerializer().Serialize(err.Message);
                    }
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                }

                // IsSuccess depends only on msg being empty, so any caught exception marks the
                // entry failed.
                ASCInterfaceLog interfaceLog = new ASCInterfaceLog()
                {
                    UserId = this.Context.UserId,
                    CreateDate = TimeServiceHelper.GetSystemDateTime(Context),
                    InterfaceGroup = ASCInterfaceGroup.FPY,
                    InterfaceNumber = "ASCFPYErpBillPush",
                    InterfaceName = ResManager.LoadKDString("发票云影像推送", "00222229030040076", SubSystemType.BOS),
                    InArg = postData,
                    IsSuccess = string.IsNullOrEmpty(msg),
                    OutArg = result,
                    Exception = msg
                };
                // Each log is saved on its own, one save call per entity.
                Kingdee.BOS.Workflow.Contracts.ServiceFactory.GetService<ISaveService>(this.Context).Save(this.Context, new DynamicObject[] { (DynamicObject)(DynamicObjectView)interfaceLog });
            }
        }
    }
}
