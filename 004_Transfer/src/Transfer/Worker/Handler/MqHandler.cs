/*
 * Moves byte messages in and out of IBM MQ queues. A config Uri has the form "manager@queue". The
 * manager part is either a local queue manager name or "host/port/channel/ccsid|manager" for a
 * client connection whose properties InitMqEnvironment builds. Receive gets up to ReceiveNum
 * messages (100 when the setting is missing or unreadable) under syncpoint and commits them
 * together. Send puts every value under syncpoint and commits once. Both close the queue and
 * disconnect the manager in finally blocks.
 */
namespace Transfer.Worker.Handler {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;

    using CommonUtility;

    using IBM.WMQ;

    using Transfer.DataObjects;

    public class MqHandler : IHandler {
        public string GetExtendInfo() {
            return string.Empty;
        }

        private void GetMqName(string uri, out string mqManager, out string mqQueue) {
            string[] mqNames = uri.Split('@');
            if (mqNames.Length != 2) {
                throw new AppException(string.Format(
                    Define.ERROR_MQ_URI, uri));
            }
            mqManager = mqNames[0];
            mqQueue = mqNames[1];
        }

        /// <summary>
        /// 进行MQ环境的初始化，uri格式为 Hostname/端口/Channel/CCSID
        /// </summary>
        /// <param name="uri">203.0.113.10/3401/CHANNEL1/1381</param>
        private Hashtable InitMqEnvironment(string uri) {
            // Trailing parts that are missing are not added. For example, "host/1414" sets only
            // hostname and port, and port is stored as text.
            string[] para = uri.Split('/');

            Hashtable connProperties = new Hashtable();

            /*hostname : 需要连接的MQ server IP or Hostname */
            if (para.Length > 0 && para[0] != null)
                connProperties.Add("hostname", para[0]);

            /*port : MQ服务的端口号*/
            if (para.Length > 1 && para[1] != null)
                connProperties.Add("port", para[1]);

            /*channel : 使用的通道*/
            if (para.Length > 2 && para[2] != null)
                connProperties.Add("channel", para[2]);

            /* CCSID , 操作windows系统是，需设定CCSID；操作AIX系统时则不用设定*/
            if (para.Length > 3 && para[3] != null) {
                //以下属性两种方式任选其中一种，第一种为jms使用，第二种为MQ使用
                Environment.SetEnvironmentVariable("MQCCSID", para[3]);
                // MQCCSID, set on the line above, is a variable of the whole process, so it stays
                // set for every later connection, not just this one.
                connProperties.Add("CCSID", para[3]);

            }
            return connProperties;
        }

        public List<byte[]> Receive(ReceiveConfig receiveConfig, ref Message message) {
            MQQueueManager qMgr = null;
            MQQueue queue = null;
            MQMessage inMessage = null;
            List<byte[]> result = new List<byte[]>();
            try {
                byte[] messageData;
                string mqQueueName, mqUriName;
                // INQUIRE is needed for the CurrentDepth check below. FAIL_IF_QUIESCING stops the
                // open while the manager is shutting down.
                int openOptions = MQC.MQOO_INPUT_AS_Q_DEF + MQC.MQOO_INQUIRE + MQC.MQOO_FAIL_IF_QUIESCING;

                MQGetMessageOptions getMessageOptions = new MQGetMessageOptions();
                // Each Get waits up to 5 seconds. With SYNCPOINT added, messages leave the queue
                // only when Commit runs.
                getMessageOptions.Options = MQC.MQGMO_WAIT;
                getMessageOptions.WaitInterval = 5 * 1000;
                getMessageOptions.Options = getMessageOptions.Options + MQC.MQGMO_SYNCPOINT;

                //mqUriName is MQ名 mqQueueName is Queue名
                GetMqName(receiveConfig.Uri, out mqUriName, out mqQueueName);
                // A '|' selects a client connection. mqUriParts[0] holds host/port/channel/ccsid
                // and mqUriParts[1] holds the manager name.
                string[] mqUriParts = mqUriName.Split('|');
                if (mqUriParts.Length == 1) {
                    //代表本地队列管理器的设置
                    try {
                        qMgr = new MQQueueManager(mqUriName);
                    }
                    catch (Exception) {
                        // A failed connection returns null instead of throwing, which
                        // MainHandler.Transfer treats as nothing received.
                        return null;
                    }
                   
                }
                else {
                    try {
                        /*远程队列管理器的设置 mqUriParts[0]-> 203.0.113.10/3401/CHANNEL1/1381 远程队列的
                         *                                Hostname/MQ端口/MQ channel/操作windows系统是，需设定CCSID
                         * */
                        Hashtable connProperties = InitMqEnvironment(mqUriParts[0]);
                        qMgr = new MQQueueManager(mqUriParts[1], connProperties);
                    }
                    catch(Exception){
                        return null;
                    }
                    
                }

                queue = qMgr.AccessQueue(mqQueueName, openOptions);
                // An empty queue also returns null. The finally block still closes the queue and
                // disconnects.
                if (queue.CurrentDepth == 0) {
                    return null;
                }

                int receiveNum = MqHandler.GetAppSettings("ReceiveNum");

                // Caps one call at ReceiveNum messages. For example, a depth of 250 with
                // ReceiveNum 100 reads 100 and leaves 150 for later runs.
                int maxnum = queue.CurrentDepth > receiveNum ? receiveNum : queue.CurrentDepth;
                for (int i = 0; i < maxnum; i++) {
                    inMessage = new MQMessage();
                    queue.Get(inMessage, getMessageOptions);
                    messageData = inMessage.ReadBytes(inMessage.MessageLength);
                    result.Add(messageData);
                }

                // Commit runs only after every Get, so a failure partway through backs out all
                // messages got in this call and they stay on the queue.
                qMgr.Commit();
            }
            catch (MQException mqEx) {
                // Reason 2033 means no message arrived within the wait. The messages got so far
                // are returned, and this branch calls neither Commit nor Backout.
                if (mqEx.ReasonCode == 2033) {
                    return result; //empty queue
                }

                if (qMgr != null) {
                    qMgr.Backout();
                }

                throw new AppException(string.Format(
                    Define.ERROR_MQ_RECEIVE, receiveConfig.Uri + "code:" + mqEx.ReasonCode, mqEx.ToString()));
            }
            catch (Exception ex) {
                if (qMgr != null) {
                    qMgr.Backout();
                }

                throw new AppException(string.Format(
                    Define.ERROR_MQ_RECEIVE, receiveConfig.Uri, Helper.GetErrorString(ex)));
            }
            finally {
                if (!Helper.IsNoData(queue)) {
                    queue.Close();
                }

                if (!Helper.IsNoData(qMgr)) {
                    qMgr.Disconnect();
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the queue for output and writes each value as an MQSTR-format message, then
        /// commits once. Backout runs only for an MQException; other exception types reach the
        /// finally block without it.
        /// </summary>
        public void Send(SendConfig sendConfig, List<byte[]> messageValues, Message message) {
            MQQueue queue = null;
            MQQueueManager qMgr = null;

            try {
                string mqQueueName, mqUriName;
                int openOptions = MQC.MQOO_OUTPUT + MQC.MQOO_FAIL_IF_QUIESCING;
                MQPutMessageOptions pmo = new MQPutMessageOptions();
                pmo.Options = pmo.Options + MQC.MQPMO_SYNCPOINT;
                GetMqName(sendConfig.Uri, out mqUriName,out mqQueueName);
                string[] mqUriParts = mqUriName.Split('|');
                if (mqUriParts.Length == 1) {
                    qMgr = new MQQueueManager(mqUriName);
                }
                else {
                    Hashtable connProperties = InitMqEnvironment(mqUriParts[0]);
                    qMgr = new MQQueueManager(mqUriParts[1],connProperties);
                }
                
                queue = qMgr.AccessQueue(mqQueueName, openOptions);
                foreach (byte[] messageValue in messageValues) {
                    MQMessage outMessage = new MQMessage();
                    outMessage.Format = "MQSTR";
                    outMessage.Write(messageValue);
                    queue.Put(outMessage, pmo);
                }
                qMgr.Commit();
            }
            catch (MQException mqEx) {
                if (qMgr != null) qMgr.Backout();
                throw new AppException(string.Format(
                    Define.ERROR_MQ_SEND, sendConfig.Uri + "code:" + mqEx.ReasonCode, Helper.GetErrorString(mqEx)));
            }
            finally {
                if (!Helper.IsNoData(queue)) {
                    queue.Close();
                }

                if (!Helper.IsNoData(qMgr)) {
                    qMgr.Disconnect();
                }
            }
        }

        /// <summary>
        /// int.Parse throws on a missing or non-numeric setting, so either case yields 100.
        /// </summary>
        public static int GetAppSettings(string key) {
            int iNum;
            try {
                iNum = int.Parse(ConfigurationManager.AppSettings[key]);
            } catch {
                iNum = 100;
            }
            return iNum;
        }
    }
}
