// Stand-in for the host platform: its services, answering from HostData.
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Contracts
{
    public interface ISystemParameterService
    {
        object GetParamter(Context ctx, long orgId, long bookId, string formId, string key, long parentId = 0);
    }

    public interface IUserService
    {
        List<PhoneInfo> GetUsePhoneById(Context ctx, List<string> userIds);
    }

    public interface ISaveService
    {
        void Save(Context ctx, DynamicObject[] dataObjects);
    }

    public class PhoneInfo
    {
        public string Phone { get; set; }
    }

    /// <summary>
    /// One object serves every service, over the data in HostData.
    /// </summary>
    public class HostService : ISystemParameterService, IUserService, ISaveService
    {
        public static readonly HostService Instance = new HostService();

        public object GetParamter(Context ctx, long orgId, long bookId, string formId, string key, long parentId = 0)
        {
            Dictionary<string, object> values;
            object value;
            return HostData.Parameters.TryGetValue(formId, out values) && values.TryGetValue(key, out value) ? value : null;
        }

        public List<PhoneInfo> GetUsePhoneById(Context ctx, List<string> userIds)
        {
            return userIds.Where(id => HostData.UserPhones.ContainsKey(id))
                .SelectMany(id => HostData.UserPhones[id])
                .Select(phone => new PhoneInfo { Phone = phone }).ToList();
        }

        public void Save(Context ctx, DynamicObject[] dataObjects)
        {
            HostData.SavedRows.AddRange(dataObjects);
        }
    }

    public static class ServiceFactory
    {
        public static T GetService<T>(Context ctx)
        {
            return (T)(object)HostService.Instance;
        }

        public static IUserService GetUserService(Context ctx)
        {
            return HostService.Instance;
        }
    }
}

namespace Kingdee.BOS.Workflow.Contracts
{
    public static class ServiceFactory
    {
        public static T GetService<T>(Context ctx)
        {
            return Kingdee.BOS.Contracts.ServiceFactory.GetService<T>(ctx);
        }
    }
}
