// Stand-in for the host platform: the image-system adapter base and the arguments the host hands it.
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Xml.Serialization;
using Kingdee.BOS.Core.ShareCenter.Enum;
using Kingdee.BOS.Core.ShareCenter.PlugIn.Args;
using Kingdee.BOS.Workflow.Models.ShareCenter;

namespace Kingdee.BOS.Core.ShareCenter.Enum
{
    public enum ASCImageClientType
    {
        PC,
        App,
        Mobile
    }

    public enum ASCImageType
    {
        Bill = 1,
        Voucher = 2
    }
}

namespace Kingdee.BOS.Core.ShareCenter.PlugIn
{
    /// <summary>
    /// Base of an image-system adapter: the host sets the address, then calls one Fire method per
    /// operation.
    /// </summary>
    public abstract class AbstractASCImageInteractPlugIn
    {
        public void InitImageSystem(string imageSystemAddress)
        {
            SetImageSystemAddress(imageSystemAddress);
        }

        protected virtual void SetImageSystemAddress(string imageSystemAddress)
        {
        }

        public virtual void FireStartScan(ASCImageStartScanEventArgs e)
        {
        }

        public virtual void FireReScan(ASCImageReScanEventArgs e)
        {
        }

        public virtual void FireLockImage(ASCImageLockImageEventArgs e)
        {
        }

        public virtual void FireCancelScan(ASCImageCancelScanEventArgs e)
        {
        }

        public virtual void FireGetImagePage(ASCImageGetImagePageEventArgs e)
        {
        }

        public virtual void FireCheckImage(ASCImageGetImagePageEventArgs e)
        {
        }

        public virtual void FireGetScanUrl(ASCImageGetScanUrlEventArgs e)
        {
        }

        public virtual void FireGetScanPoints(ASCImageGetScanPointsEventArgs e)
        {
        }

        public string SerializeToXml(object obj)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public T DeserializeToObj<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}

namespace Kingdee.BOS.Core.ShareCenter.PlugIn.Args
{
    public class ASCImageBaseEventArgs<TIn, TOut>
        where TIn : ASCImageBaseInArgs
        where TOut : ASCImageBaseOutArgs
    {
        public string InClientCode { get; set; }

        public string InClientKey { get; set; }

        public string InPhoneNumber { get; set; }

        public string InUserName { get; set; }

        public string InTicket { get; set; }

        public string InTime { get; set; }

        public string InServerCode { get; set; }

        public List<TIn> InList { get; set; } = new List<TIn>();

        public List<TOut> OutList { get; } = new List<TOut>();

        public bool OutIsSuccess { get; set; }

        public string OutSuccessMsg { get; set; }

        public string OutFailMsg { get; set; }

        public ASCInterfaceLog OutLog { get; } = new ASCInterfaceLog();
    }

    public class ASCImageInContext
    {
        public string CurrentUserName { get; set; }
    }

    public class ASCImageBaseInArgs
    {
        public string Barcode { get; set; }

        public ASCImageInContext InContext { get; set; } = new ASCImageInContext();

        public dynamic DynamicData { get; set; }
    }

    public class ASCImageBaseOutArgs
    {
        public string Barcode { get; set; }

        public bool IsSuccess { get; set; }

        public string SuccessMsg { get; set; }

        public string FailMsg { get; set; }

        public dynamic DynamicData { get; } = new ExpandoObject();
    }

    public class ASCImageReScanInArgs : ASCImageBaseInArgs
    {
        public ASCImageType Type { get; set; }

        public string Remark { get; set; }
    }

    public class ASCImageStartScanInArgs : ASCImageBaseInArgs
    {
    }

    public class ASCImageGetScanUrlInArgs : ASCImageBaseInArgs
    {
        public ASCImageType Type { get; set; }

        public string Remark { get; set; }
    }

    public class ASCImageCancelScanInArgs : ASCImageBaseInArgs
    {
        public ASCImageType Type { get; set; }

        public string Remark { get; set; }

        public bool IsDeleteImage { get; set; }
    }

    public class ASCImageGetBarcodePicInArgs : ASCImageBaseInArgs
    {
    }

    public class ASCImageGetImagePageInArgs : ASCImageBaseInArgs
    {
        public ASCImageType Type { get; set; }

        public ASCImageClientType ClientType { get; set; }

        public bool CanReScan { get; set; }

        public bool CanDownPrint { get; set; }

        public bool IsCheckImage { get; set; }
    }

    public class ASCImageGetScanPointsInArgs : ASCImageBaseInArgs
    {
    }

    public class ASCImageLockImageInArgs : ASCImageBaseInArgs
    {
        public ASCImageType Type { get; set; }
    }

    public class ASCImageStartScanEventArgs : ASCImageBaseEventArgs<ASCImageStartScanInArgs, ASCImageBaseOutArgs>
    {
    }

    public class ASCImageReScanEventArgs : ASCImageBaseEventArgs<ASCImageReScanInArgs, ASCImageBaseOutArgs>
    {
    }

    public class ASCImageLockImageEventArgs : ASCImageBaseEventArgs<ASCImageLockImageInArgs, ASCImageBaseOutArgs>
    {
    }

    public class ASCImageCancelScanEventArgs : ASCImageBaseEventArgs<ASCImageCancelScanInArgs, ASCImageBaseOutArgs>
    {
    }

    public class ASCImageGetImagePageEventArgs : ASCImageBaseEventArgs<ASCImageGetImagePageInArgs, ASCImageBaseOutArgs>
    {
    }

    public class ASCImageGetScanUrlEventArgs : ASCImageBaseEventArgs<ASCImageGetScanUrlInArgs, ASCImageBaseOutArgs>
    {
    }

    public class ASCImageGetScanPointsEventArgs : ASCImageBaseEventArgs<ASCImageGetScanPointsInArgs, ASCImageBaseOutArgs>
    {
    }
}
