// Stand-in for the host platform: bill and operation plug-in bases, their event args and the view.
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IDynamicFormView
    {
        void ShowErrMessage(string msg);
    }

    /// <summary>
    /// Records what it was asked to show: a web form's address, title and size, or a message.
    /// </summary>
    public class DynamicFormView : IDynamicFormView
    {
        public string ErrMessage { get; private set; }

        public string FormUrl { get; set; }

        public string FormTitle { get; set; }

        public int FormWidth { get; set; }

        public int FormHeight { get; set; }

        public void ShowErrMessage(string msg)
        {
            ErrMessage = msg;
        }
    }
}

namespace Kingdee.BOS.Core
{
    public static class ViewUtils
    {
        public static void ShowKDWebBrowseForm(IDynamicFormView view, string url, string title, int width, int height)
        {
            var formView = (DynamicFormView)view;
            formView.FormUrl = url;
            formView.FormTitle = title;
            formView.FormWidth = width;
            formView.FormHeight = height;
        }
    }
}

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class ButtonClickEventArgs
    {
        public string Key { get; set; }
    }
}

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class EndOperationTransactionArgs
    {
        public DynamicObject[] DataEntitys { get; set; }
    }
}

namespace Kingdee.BOS.Core.DynamicForm.PlugIn
{
    /// <summary>
    /// Base of a plug-in on a save or other operation; the host sets Context.
    /// </summary>
    public abstract class AbstractOperationServicePlugIn
    {
        public Context Context { get; set; }

        public virtual void EndOperationTransaction(EndOperationTransactionArgs e)
        {
        }
    }
}

namespace Kingdee.BOS.Core.Bill.PlugIn
{
    /// <summary>
    /// Base of a plug-in on a bill form; the host sets Context and View.
    /// </summary>
    public abstract class AbstractBillPlugIn
    {
        public Context Context { get; set; }

        public IDynamicFormView View { get; set; }

        public virtual void ButtonClick(ButtonClickEventArgs e)
        {
        }
    }
}
