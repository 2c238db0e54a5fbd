/*
 * Starts one MainRunner thread per row of the receiver list, each named by its config's
 * ResourceID. If loading or starting fails, it logs the error, calls ThreadListEnd, waits 10
 * seconds and retries the whole list. It returns after the first pass that finishes without an
 * exception.
 */
namespace Transfer.Worker {
    using System;
    using System.Threading;

    using CommonUtility;

    using Transfer.DataObjects;
    using System.Data;

    using Transfer.DAL;

    public class MainController : ThreadController {
        public void ThreadListStart() {
            while (true) {
                try {
                    DataTable dtReceiverList = TransferAdapter.GetReceiverList();
                    Helper.Log(dtReceiverList.DataSet.GetXml());
                    
                    foreach (DataRow dataRow in dtReceiverList.Rows) {
                        ReceiveConfig receiveConfig = DbHelper.DataToObject<ReceiveConfig>(dataRow);
                        MainRunner mainRunner = new MainRunner { Name = receiveConfig.ResourceID, ReceiveConfig = receiveConfig };
                        this.ThreadStart(mainRunner);
                    }
                }
                catch (Exception ex) {
                    Helper.Log(ex);
                    this.ThreadListEnd();
                    Thread.Sleep(10 * 1000);
                    continue;
                }

                break;
            }
            
        }
    }
}
