/*
 * Wraps the program's outside input and output in small helpers: HTTP GET calls whose JSON replies
 * are unpacked from a JsonBaseData<T> envelope, plain Newtonsoft.Json conversion between JSON text
 * and models, and RabbitMQ connect, send and receive calls passed on to MQ.MQServer.
 * GetModelByUrlJson puts a configured base URL in front of a relative path, hands the reply text
 * to GetModelFromJson for deserialization and returns only the payload. MyRabbitMQ builds a
 * connection from configuration first. Its send and receive methods then take that connection and
 * do nothing when it is null or closed.
 */
using Common;
using System.Collections.Concurrent;
using System.Collections.Generic;


namespace Bll.APIInfoToClient
{
    /// <summary>
    /// 获取从URL里返回的数据（没有Json把通用的JSon数据格式去掉）
    /// </summary>
    public class GetModelByUrlJson<T>
    {
        /// <summary>
        /// Read once per instance in the constructor. Every GetModels call puts it directly in
        /// front of the relative path with plain string concatenation, so the slashes between the
        /// two parts must already be right.
        /// </summary>
        private string baseUrl;
        public GetModelByUrlJson()
        {
            // The second argument is passed to Utils.GetConfig as the fallback for the ApiBaseUrl
            // setting.
            this.baseUrl = Utils.GetConfig("ApiBaseUrl", "https://qcserver.example/smartqcApi/");
        }

        /// <summary>
        /// 获取URL里返回String的数据（没有Json把通用的JSon数据格式去掉）
        /// </summary>
        /// <param name="apiUrl">相对于baseUrl的url，用base+apiUrl拼接</param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public T GetModels(string apiUrl, Dictionary<string, string> dic)
        {
            // The GET goes to base plus relative path, with dic handed to Utils.Get. The raw reply
            // text is then deserialized into the envelope by GetModelFromJson.
            string strResponse = Utils.Get(this.baseUrl + apiUrl, dic);//URL 后无参数
            Model.APIModel.JsonBaseData<T> jsonBase = (Model.APIModel.JsonBaseData<T>)new GetModelFromJson<T>().GetJsonBaseFromJson(strResponse);
            // Only an envelope code of 200 yields the payload. Any other code returns default(T),
            // which is null for reference types and zero for numeric types.
            if (jsonBase.code == 200)
                return jsonBase.Data;
            return default;
        }
    }



    /// <summary>
    /// 从URL地址里解析返回的json数据,可以直接返回Model Model解析后的数据自己做业务逻辑
    /// </summary>
    public class GetModelFromJson<T> : InterfaceClassLibrary.IReadJson<T>
    {
        /// <summary>
        /// Deserializes the whole reply as a JsonBaseData&lt;T&gt; envelope. The result is typed
        /// object because of the IReadJson&lt;T&gt; signature, so every caller in this code casts
        /// it back.
        /// </summary>
        public object GetJsonBaseFromJson(string jsonStr)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Model.APIModel.JsonBaseData<T>>(jsonStr);
        }
        public Model.APIModel.JsonBaseData<T> GetJsonData(string apiUrl, Dictionary<string, string> dicParameters)
        {
            string respstr = Utils.Get(apiUrl, dicParameters);
            return (Model.APIModel.JsonBaseData<T>)GetJsonBaseFromJson(respstr);
        }

        /// <summary>
        /// Only the first header dictionary is used when several are given; with none, the call
        /// falls back to the Utils.Get overload without headers. A call with just a URL and
        /// parameters binds to the overload above, because C# prefers a candidate that applies
        /// without expanding params.
        /// </summary>
        public Model.APIModel.JsonBaseData<T> GetJsonData(string apiUrl, Dictionary<string, string> dicParameters, params Dictionary<string, string>[] dicHeaders)
        {
            string respstr;
            if (dicHeaders.Length > 0)
            {
                respstr = Utils.Get(apiUrl, dicParameters, dicHeaders[0]);
            }
            else
            {
                respstr = Utils.Get(apiUrl, dicParameters);
            }
            return (Model.APIModel.JsonBaseData<T>)GetJsonBaseFromJson(respstr);
        }
    }
    /// <summary>
    /// 将Json数据转换为model
    /// </summary>
    public class JsonToModel<T> : InterfaceClassLibrary.IReadJson<T>
    {
        /// <summary>
        /// Unlike GetModelFromJson, this maps the text straight onto T with no envelope, so the
        /// JSON must have T's shape at its top level.
        /// </summary>
        public object GetJsonBaseFromJson(string jsonStr)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonStr);
        }
    }


    /// <summary>
    /// 将model数据转换为Json
    /// </summary>
    public class ModelToJson<T> : InterfaceClassLibrary.IModelDataToJson<T>
    {
        /// <summary>
        /// Serializes with Newtonsoft.Json's default settings.
        /// </summary>
        public string ModelDataToJson(T t)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(t);
        }
    }



    /// <summary>
    /// RabbitMQ,目前只支持消费一个消息
    /// </summary>
    public class MyRabbitMQ
    {
        /// <summary>
        /// Shared by every connection() call. Each call overwrites host, port, user name and
        /// password from configuration before connecting.
        /// </summary>
        MQ.ConFactory ConFactory = new MQ.ConFactory();
        /// <summary>
        /// Returns a new connection on each call. Callers pass it to SendJson or the receive
        /// methods, and nothing in this class closes it.
        /// </summary>
        public RabbitMQ.Client.IConnection connection()
        {
            ConFactory.HostName = Utils.GetConfig("MQHostName", "203.0.113.10");
            ConFactory.Port = Utils.GetConfig("MQPort", 5672);
            ConFactory.UserName = Utils.GetConfig("MQUserName", "mquser");
            ConFactory.Password = Utils.GetConfig("MQPassword", "<mq-password>");
            return new MQ.MQServer().ConnMQ(ConFactory);
        }

        RabbitMQ.Client.IModel channel = null;
        public MyRabbitMQ()
        {
        }
        //持续发送，数据多发堆积可能会影响消费者数据同步影响验收质量评定数据上传问题第一是否引用共同的MQ是否有堆积，第二数据发送是否有问题
        public void SendJson(RabbitMQ.Client.IConnection connection, string queueName, string jsonStr)
        {
            // A null or closed connection is skipped without sending anything and without raising
            // an error.
            if (connection != null)
            {
                if (connection.IsOpen)
                {
                    new MQ.MQServer().SendJson(connection, queueName, jsonStr);
                }
            }
        }
        /// <summary>
        /// 接收消息,目前只支持消费一个消息
        /// </summary>
        public void GetJsonMsg(RabbitMQ.Client.IConnection connection,string queueName,out ConcurrentBag<string> list)
        {
            // The bag is created before any check. Callers therefore always get a non-null, empty
            // collection when the connection is missing or closed; otherwise MQServer.ReceiveMsg
            // fills it through ref.
            list = new ConcurrentBag<string>();
            if (connection != null)
            {
                if (connection.IsOpen)
                {
                    new MQ.MQServer().ReceiveMsg(connection, queueName,ref list);
                }
            }
        }
        /// <summary>
        /// 接收消息,目前只支持消费一个消息
        /// </summary>
        public void GetJsonMsgNew(RabbitMQ.Client.IConnection connection,string queueName)
        {
            // Uses the same guard as the other methods. Nothing is returned here, so any received
            // data stays with MQServer.ReceiveMsgNew.
            if (connection != null)
            {
                if (connection.IsOpen)
                {
                    new MQ.MQServer().ReceiveMsgNew(connection, queueName);
                }
            }
        }
    }
}
