// Stand-in for the host platform: data entities, the interface log and the share-center helpers.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Workflow.Models.EnumStatus.ShareCenter;
using Kingdee.BOS.Workflow.Models.ShareCenter;

namespace Kingdee.BOS.Orm.DataEntity
{
    public class DataEntityState
    {
        public bool FromDatabase { get; set; }
    }

    /// <summary>
    /// Values by name; a name never set reads as null.
    /// </summary>
    public class DynamicObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public DataEntityState DataEntityState { get; } = new DataEntityState();

        public object this[string name]
        {
            get
            {
                object value;
                return values.TryGetValue(name, out value) ? value : null;
            }
            set { values[name] = value; }
        }

        public IEnumerable<string> Names
        {
            get { return values.Keys; }
        }
    }

    /// <summary>
    /// A typed model whose public properties become the named values of a DynamicObject.
    /// </summary>
    public class DynamicObjectView
    {
        public static explicit operator DynamicObject(DynamicObjectView view)
        {
            var dataEntity = new DynamicObject();
            foreach (var property in view.GetType().GetProperties())
            {
                dataEntity[property.Name] = property.GetValue(view);
            }
            return dataEntity;
        }
    }
}

namespace Kingdee.BOS.Workflow.Models.EnumStatus.ShareCenter
{
    public enum ASCInterfaceGroup
    {
        FPY
    }
}

namespace Kingdee.BOS.Workflow.Models.ShareCenter
{
    public class ASCInterfaceLog : DynamicObjectView
    {
        public long UserId { get; set; }

        public DateTime CreateDate { get; set; }

        public ASCInterfaceGroup InterfaceGroup { get; set; }

        public string InterfaceNumber { get; set; }

        public string InterfaceName { get; set; }

        public string InArg { get; set; }

        public bool IsSuccess { get; set; }

        public string OutArg { get; set; }

        public string Exception { get; set; }
    }

    /// <summary>
    /// What is pushed to the image archive for one bill.
    /// </summary>
    public class FPYBillPushInfo
    {
        public string FormId { get; set; }

        public string PkValue { get; set; }

        public string BillNo { get; set; }
    }
}

namespace Kingdee.BOS.Workflow.ServiceHelper
{
    public static class ShareCenterServiceHelper
    {
        public static bool IsFPYImageSystemEnable(Context ctx)
        {
            return HostData.FPYImageSystemEnabled;
        }

        /// <summary>
        /// The stand-in has no bill table, so the push info carries just what it is given.
        /// </summary>
        public static FPYBillPushInfo GetFPYBillPushInfoByBill(Context ctx, string formId, string pkValue, string billNo)
        {
            return new FPYBillPushInfo { FormId = formId, PkValue = pkValue, BillNo = billNo };
        }
    }
}
