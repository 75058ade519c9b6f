/*
 * Recovers from a failed record write. It releases cached resource managers one at a time and
 * retries the flush after each. Whether or not a retry succeeds, it then reloads every manager it
 * reached from its saved records. It returns true once a flush succeeds and false when the last
 * entry is reached without success.
 */
using System;
using java.io;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.common.cfg;
using bririlin.unity.util;

namespace main
{
    public class RecordStoreResume : RecordStoreListener
    {
        public bool OnWriteRecordError(DataOutputStream dos, Exception err)
        {
            AppData adat = AppData.GetInstance();

            // Managers in release order, each paired with the record IDs it is reloaded from.
            object[][] resource = new object[][]{ new object[]{new int[]{SaveRecorder.REC_COM_RES}, adat.resCom_}
                                                , new object[]{new int[]{SaveRecorder.REC_GAME_RES}, adat.resGame_}
                                                , new object[]{new int[]{SaveRecorder.REC_WINDOW_RES}, adat.resWindow_}
                                                , new object[]{new int[]{SaveRecorder.REC_EFFECT_RES}, adat.resEffect_}};

            // count equals i + 1 during each pass, so the finally block reloads only the entries
            // reached. For example, a successful flush at the game entry leaves count at 2, so com
            // and game are reloaded.
            int count = 1;
            try
            {
                for (int i = 0; i < resource.Length; i++, count++)
                {
                    if (Config.PRINT) Log.Info("書き込み失敗:step-" + i);
                    ResourceManager res = (ResourceManager)resource[i][1];
                    int[] recordIDs = (int[])resource[i][0];
                    if (res == null)
                    {
                        // A null last entry ends the attempt as failed; earlier null entries are
                        // skipped.
                        if (i == resource.Length - 1) return false;
                        continue;
                    }
                    // Frees this manager and calls AppData.Gc before the flush is retried.
                    res.Dispose();
                    AppData.Gc();

                    try
                    {
                        dos.Flush();
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (i == resource.Length - 1) return false;
                    }
                }
            }
            finally
            {
                // Caps count to the array length before reloading.
                if (count > resource.Length) count = resource.Length;
                for (int i = 0; i < count; i++)
                {
                    ResourceManager res = (ResourceManager)resource[i][1];
                    int[] recordIDs = (int[])resource[i][0];
                    if (res == null) continue;

                    for (int j = 0; j < recordIDs.Length; j++)
                    {
                        try
                        {
                            // Each ID is reloaded separately; a failure is ignored and the next ID
                            // is still tried.
                            res.Load(RecordStore.ReadRecord(SaveRecorder.RECORD, recordIDs[j]), 3);
                        }
                        catch (Exception e)
                        {
                            //再ロード処理で失敗したが奥に致命的な影響はなしなので放置しておく。
                        }
                    }
                }
            }

            return true;
        }
    }
}
