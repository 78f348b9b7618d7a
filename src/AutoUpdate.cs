/*
 * Acts as a TCP client for a remote agent that speaks a line-based ASCII protocol, and also
 * provides file and byte helpers for uploading and encrypting patch kits. Most PatcherSocket
 * operations open a connection through Connect, which stores the socket in s. They then send a
 * command that ends in CRLF and read replies into 512-byte buffers. Send_UPDATE_DATA uploads a
 * file in stages: a header, an acknowledgement read, the file body streamed in DATA_PACKET_SIZE
 * blocks through lib_file, and a final read whose keywords become a status message. lib_file wraps
 * one FileStream with a read cursor, so open or creat must come before readnextblock or write, and
 * close releases the stream. ShowProgressArgs and OP_TYPE hold per-host status values as event
 * arguments.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.Threading;

/************************** PatcherSocket class start **************************/
namespace AutoUpdate
{
    public class PatcherSocket
    {
        #region FIELDS
        /// <summary>
        /// Used by Connect only when ipaddress is empty, and always used by
        /// Send_UPDATE_DATA_STREAM.
        /// </summary>
        private string   hostname;
        /// <summary>
        /// When non-empty, this takes priority over hostname in Connect and is parsed as a literal
        /// address rather than resolved.
        /// </summary>
        private string   ipaddress;
        private int      port;
        /// <summary>
        /// Holds the socket from the latest Connect. It is null before connecting, after a failed
        /// Connect and after Disconnect.
        /// </summary>
        private Socket   s;
        /// <summary>
        /// Set from whether s is non-null after Connect. Disconnect acts only when it is true.
        /// </summary>
        private bool     is_connected; 
        /// <summary>
        /// Sets both the receive buffer size and the upload block size. For example, a 1300-byte
        /// file goes out as 2 blocks of 512 plus a 276-byte tail.
        /// </summary>
        private int      DATA_PACKET_SIZE = 512;
        #endregion FIELDS
        #region PROPERTIES
        #endregion PROPERTIES

        #region METHODS

        /* 
         * Constructors
         */
        public PatcherSocket()
        {
            // Sets ipaddress to empty so the Length check in Connect has a string to test.
            // hostname stays null and port stays 0.
            s                = null;
            is_connected     = false;
            ipaddress        = "";
        }

        /// <summary>
        /// An empty ipaddress makes Connect take the DNS path through hostname.
        /// </summary>
        public PatcherSocket(string hname, int p)
        {
            s            = null;
            is_connected = false;
            hostname     = hname;
            ipaddress    = "";
            port         = p;
        }

        /// <summary>
        /// Connect uses iname whenever it is non-empty, so hostname is then read only by
        /// Send_UPDATE_DATA_STREAM.
        /// </summary>
        public PatcherSocket(string hname, string iname, int p)
        {
            s            = null;
            is_connected = false;
            hostname     = hname;
            ipaddress    = iname;
            port         = p;
        }


        /* Connect-> Try to Open a socket to the server */
        public int Connect(out string retstr)
        {
            // The helpers overwrite this. After a successful connect it ends up null, and after a
            // failure it holds the exception message.
            retstr = "";

            // A non-empty address string is parsed directly with no DNS lookup. An empty one falls
            // back to resolving hostname.
            if (ipaddress.Length > 0)
                s                = connectSocketbyIP(ipaddress, port, out retstr);
            else
                s                = connectSocketByHost(hostname, port, out retstr);

            // Returns 1 on success and 0 on failure. Callers test for <= 0 and pass retstr back as
            // their error text.
            if (s == null)
            {
                is_connected = false;
                return 0;
            }
            else
            {
                is_connected = true;
                return 1;
            }
        }

        /* Disconnect-> Try to Close the connection */
        public void Disconnect()
        {
            // Returning early here keeps Close from being called on a null socket when Connect
            // never succeeded.
            if (!is_connected)
                return;

            s.Close();
            s = null;
            is_connected = false;
            return;
        }


        /* user methods ...*/

        /* Send command to retrieve Monitor Agent VERSION */
        public int get_agent_version(out string strVersion)
        {
            strVersion = null;

            // The reply is whatever a single Receive of up to 512 bytes returns, decoded as ASCII
            // and passed back unparsed.
            return SendRequest("GET_AGENT_VERSION\r\n", out strVersion);
        }


        /* Send command to retrieve Monitor Agent PATCH ID */
        public int get_agent_patch_id(out string strPatchId)
        {
            strPatchId = null;

            // Same one-request, one-reply exchange as get_agent_version, with only the command
            // word changed.
            return SendRequest("GET_AGENT_PATCH_ID\r\n", out strPatchId);
        }


        /* Send command to retrieve Monitor Agent RELEASE */
        public int get_agent_release(out string strRelease)
        {
            strRelease = null;

            // Error text and reply share the single out parameter in this overload. On failure it
            // holds the exception or connect message.
            return SendRequest("GET_AGENT_RELEASE\r\n", out strRelease);
        }

        /* Send command to retrieve Monitor Agent RELEASE with status */
        public int get_agent_release(out string strRelease, out string strReturn)
        {
            strRelease = null;

            // The three-out SendRequest keeps the reply and the error status apart, so strRelease
            // is empty whenever strReturn holds a message.
            int ret = SendRequest("GET_AGENT_RELEASE\r\n", out strRelease, out strReturn);
            Console.WriteLine("GAV V = " + strRelease + " R = " + strReturn);
            return ret;
        }


        /* Check scratch dir size */
        public int get_avail_disk_space(string scratchDir, out string diskspace)
        {
            // scratchDir is appended after a single space with no quoting. The returned disk-space
            // text is the raw agent reply.
            int ret = SendRequest("<DISKSPACE> " + scratchDir + "\r\n", out diskspace);
            Console.WriteLine("diskspace = " + diskspace);
            return (ret);
        }


        /*Testing methods */
        public string SendSPD()
        {
            // On a failed Connect this returns the connect message. On success the helper has
            // already set retstr to null, so null is returned. No reply is read.
            string retstr = null;

            if (Connect(out retstr) <= 0)
                return retstr;

            Encoding ASCII = Encoding.ASCII;

            if (s == null)
                return null;

            // The opening tag goes out as its own Send, before the body.
            byte[] Sendbytes = ASCII.GetBytes("<SPD>\r\n");
            try
            {
                s.Send(Sendbytes, Sendbytes.Length, 0);
            }
            catch (Exception exe)
            {
                // Send failures are only logged, so the method still goes on to the body send and
                // returns normally.
                Console.WriteLine(exe.ToString());
            }
            // Inside the body, key=value lines sit between SOFTWARE tags separated by bare
            // newlines. Only the closing SPD line ends with CRLF.
            String str = "<SOFTWARE>\nNAME=findit_license\nINSTALL_PATH=/usr/local/findit/findit.txt\nVERSION_FILE=A4.0C\n</SOFTWARE>\n</SPD>\r\n";
            byte[] SendbytesD = ASCII.GetBytes(str);
            try
            {
                s.Send(SendbytesD, SendbytesD.Length, 0);
            }
            catch (Exception e2)
            {
                Console.WriteLine(e2.ToString());
            }

            return retstr;
        }

        public string Send_FILELIST()
        {
            // Follows the same two-send pattern as SendSPD. It returns the connect message on
            // failure and null in every other case.
            string retstr = null;

            if (Connect(out retstr) <= 0)
                return retstr;

            Encoding ASCII = Encoding.ASCII;

            if (s == null)
                return null;

            byte[] Sendbytes = ASCII.GetBytes("<FILELIST>\r\n");
            try
            {
                s.Send(Sendbytes, Sendbytes.Length, 0);
            }
            catch (Exception exe)
            {
                Console.WriteLine(exe.ToString());
            }
            // Each FILE element carries one FILENAME= line. The list is closed by the FILELIST end
            // tag followed by CRLF.
            String str = "<FILE>\nFILENAME=/usr/local/findit/findit.txt\n</FILE>\n<FILE>\nFILENAME=/usr/local/findit/perfcap.txt\n</FILE>\n<FILE>\nFILENAME=/usr/local/perfcap/perfcap.txt\n</FILE>\n</FILELIST>\r\n";
            byte[] SendbytesD = ASCII.GetBytes(str);
            try
            {
                s.Send(SendbytesD, SendbytesD.Length, 0);
            }
            catch (Exception e2)
            {
                Console.WriteLine(e2.ToString());
            }

            return null;
        }

        public string Send_REGISTRYKEYS()
        {
            // Follows the same pattern as Send_FILELIST. It returns null after any successful
            // connect, and no reply is read.
            string retstr = null;

            if (Connect(out retstr) <= 0)
                return retstr;

            Encoding ASCII = Encoding.ASCII;

            if (s == null)
                return null;

            byte[] Sendbytes = ASCII.GetBytes("<REGISTRYKEYS>\r\n");
            try
            {
                s.Send(Sendbytes, Sendbytes.Length, 0);
            }
            catch (Exception exe)
            {
                Console.WriteLine(exe.ToString());
            }
            // The doubled backslashes in the C# literal put single backslashes on the wire.
            String str = "<REGISTRYKEY>\nHKEY_LOCAL_MACHINE\\SOFTWARE\\FINDIT\n</REGISTRYKEY>\n</REGISTRYKEYS>\r\n";
            byte[] SendbytesD = ASCII.GetBytes(str);
            try
            {
                s.Send(SendbytesD, SendbytesD.Length, 0);
            }
            catch (Exception e2)
            {
                Console.WriteLine(e2.ToString());
            }

            return null;
        }

        /* SEND UPDATE_DATA -1 round :  SYNCH method */
        public int Send_UPDATE_DATA(string  patch_file,
                                    string  remote_file,                                    
                                    string scratchDir,
                                    string checksum,
                                    bool process_checksum,
                                    out string str_status)
        {
            // Receives Connect's message, and later any open error from lib_file.
            string retstr = null;
            string update_header;
            // Every exit path below overwrites this except the null-socket check. It stays
            // "Updating" if the final reply matches no keyword.
            str_status    = "Updating";

            Console.WriteLine("Send Update Data....");

            // A failed connect ends the upload with the connect message as the status and a return
            // of 0.
            if (Connect(out retstr) <= 0)
            {
                Console.WriteLine("connect failed : " + retstr);
                str_status = retstr;
                return 0;
            }
            else
            {
                Console.WriteLine("Connected .....");
            }

            Encoding ASCII       = Encoding.ASCII;
            // Only an initial value. SendBytes is reassigned to the real header before anything is
            // sent.
            byte[] SendBytes     = ASCII.GetBytes("<UPDATE_DATA> \n");
            // Receives the agent's acknowledgement of the header. Its contents are never examined.
            byte[] receive_bytes = new byte[DATA_PACKET_SIZE];

            if (s == null)
            {
                Console.WriteLine("No socket. " + str_status);
                return 0;
            }

            // lib_file keeps the path for open, but size takes the path again as an argument.
            lib_file     patchFile  = new lib_file(patch_file);
            long         file_size  = patchFile.size(patch_file);

            // A missing file makes FileInfo.Length throw FileNotFoundException, which is an
            // IOException, so size returns 0 and this branch reports it.
            if (file_size <= 0)
            {
                str_status = "Patch File 0 bytes: " + patch_file;
                return 0;
            }

            /* form the update data header */
            if ((scratchDir != null) && (scratchDir.Trim().Length > 0))
            {
                // For remote_file kit.tar, size 1300, checksum abc and scratch dir /tmp/s, the
                // header is `<UPDATE_DATA> kit.tar 1300 abc "/tmp/s"` followed by CRLF.
                update_header = "<UPDATE_DATA> " + remote_file + " " + file_size + " " + checksum + " \"" + scratchDir + "\"\r\n";
            }
            else
            {
                // A null or blank scratchDir drops the quoted field, leaving four space-separated
                // fields.
                update_header = "<UPDATE_DATA> " + remote_file + " " + file_size + " " + checksum +  "\r\n";
            }
            SendBytes  = ASCII.GetBytes(update_header);


            /* Send connection request */
            try
            {
                // The header must go out before the acknowledgement read, or the Receive below
                // would wait for a reply the agent has no reason to send.
                s.Send(SendBytes, SendBytes.Length, 0);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                str_status = e.Message;
                return 0;
            }

            // This blocks until the agent answers the header, so no file bytes are streamed before
            // it responds.
            try
            {
                /* recive a response first */
                s.Receive(receive_bytes, receive_bytes.Length, 0);
            }
            catch (SocketException se)
            {
                str_status = se.Message;
                return 0;
            }
            catch (System.IO.IOException ioe)
            {
                str_status = ioe.Message;
                return 0;
            }

            int byte_sent = 0;
            receive_bytes = null;
            // The file is opened only after the header exchange, so early exits above have nothing
            // to close.
            int ret = patchFile.open(out retstr);
            if (ret == 0)
            {
                str_status = retstr;
                return 0;
            }

            /* send the binary now */
            long block_count = file_size / DATA_PACKET_SIZE;
            // For 1300 bytes, block_count is 2 and last_block is 276. For exactly 1024 bytes,
            // last_block is 0 and no tail block is sent.
            long last_block  = file_size % DATA_PACKET_SIZE;

            int     number_sent_block = 0;
            int     j;
            byte[]  sendBuf       = null;
            ret                   = 0;
            // Each pass reads the next 512 bytes at lib_file's cursor and sends them.
            // number_sent_block counts passes even when the read returned 0.
            for (j = 0; j < block_count; j++)
            {
                ret = patchFile.readnextblock(out sendBuf, DATA_PACKET_SIZE);

                if (ret > 0)
                {
                    // byte_sent counts the whole block before Send reports how much went out, so
                    // it tracks bytes read rather than bytes confirmed.
                    byte_sent += DATA_PACKET_SIZE;
                    try
                    {
                        int isent = s.Send(sendBuf, sendBuf.Length, 0);
                        // If Send reports a short write, the remainder is copied and sent once
                        // more. For example, isent of 300 copies the 212 bytes from offset 300.
                        if (isent < sendBuf.Length)
                        {
                            int pendingBytes = sendBuf.Length - isent;
                            byte[] newSendbuf = new byte[pendingBytes];
                            Array.Copy(sendBuf, isent, newSendbuf, 0, pendingBytes);
                            isent = s.Send(newSendbuf, pendingBytes, 0);
                        }
                    }
                    catch (SocketException socketExcp)
                    {
                        // Closes the file before returning so the FileStream is not left open
                        // after a socket error.
                        patchFile.close();
                        str_status = socketExcp.ToString();
                        return 0;
                    }
                    catch (System.IO.IOException ioe)
                    {
                        patchFile.close();
                        str_status = ioe.ToString();
                        return 0;
                    }
                }
                number_sent_block++;
                sendBuf = null;
            }

            if (last_block > 0)
            {
                // Reads a buffer exactly last_block bytes long, so no padding goes out after the
                // real data.
                ret = patchFile.readnextblock(out sendBuf, (int) last_block);
                if (ret > 0)
                {
                    byte_sent += (int) last_block;
                    try
                    {
                        s.Send(sendBuf, sendBuf.Length, 0);
                    }
                    catch (SocketException se)
                    {
                        patchFile.close();
                        str_status = se.Message;
                        return 0;
                    }
                    catch (IOException ioe)
                    {
                        patchFile.close();
                        str_status = ioe.Message;
                        return 0;
                    }
                }
                // In this log line, byte_sent should equal file_size when every read succeeded.
                Console.WriteLine("Last block Read File block   " + byte_sent + " block: " + number_sent_block);
                number_sent_block++;
            }
            
            // The file is closed before waiting for the install result, because that wait can
            // block for as long as the agent takes.
            patchFile.close();
            patchFile = null;

            /* GET SYNCRONOUS INSTALL STATUS (PASS/FAILED) */
            try
            {
                // This is a second reply, separate from the header acknowledgement, and carries
                // the install outcome.
                byte[] b_recv = new byte[DATA_PACKET_SIZE];
                s.Receive(b_recv, b_recv.Length, 0);
                // Decodes the entire 512-byte buffer, not just the bytes received. Unfilled bytes
                // become NUL characters, which the keyword searches simply pass over.
                String recvBuffer  = (ASCII.GetString(b_recv, 0, b_recv.Length));
                int index          = recvBuffer.IndexOf("PASS", 0, b_recv.Length);
                // With checksum processing on, PASS means success. Otherwise DISABLED,
                // MISSINGSCRIPT and FAIL are tested in that order and the first match sets the
                // error. With it off, the reply content is ignored.
                if (process_checksum)
                {
                    if (index >= 0)
                    {
                        str_status = "SUCCESS: Kit copied and script invoked.";
                    }
                    else
                    {
                        if (recvBuffer.IndexOf("DISABLED", 0, b_recv.Length) >= 0)
                        {
                            str_status = "ERROR: FindIT Auto Update disabled on FindIT agent.";
                        }
                        else if (recvBuffer.IndexOf("MISSINGSCRIPT", 0, b_recv.Length) >= 0)
                        {
                            str_status = "ERROR: Update script not found in update kit.";
                        }
                        else if (recvBuffer.IndexOf("FAIL", 0, b_recv.Length) >= 0)
                        {
                            str_status = "ERROR: bad checksum";
                        }
                    }
                }
                else
                {
                    str_status = "SUCCESS: Kit copied and script invoked.";
                }

                b_recv = null;                
            }
            catch (SocketException se)
            {
                str_status = se.Message;
                return 0;
            }
            catch (System.IO.IOException ioe)
            {
                str_status = ioe.Message;
                return 0;
            }

            // Returns 1 whenever both reads complete, even if str_status holds an ERROR message,
            // so callers must inspect str_status as well.
            return 1;
        }


        /// <summary>
        /// Performs the same header, acknowledgement and block upload over a TcpClient
        /// NetworkStream, always addressed by hostname. It returns null on success, for an empty
        /// file, or when the stream cannot both read and write, and returns an error message
        /// otherwise. No final install status is read.
        /// </summary>
        public string Send_UPDATE_DATA_STREAM(string  patch_file,
                                              string  remote_file)
        {
            NetworkStream ns;
            TcpClient tcs = new TcpClient();
            Encoding ASCII   = Encoding.ASCII;
            byte[] SendBytes = ASCII.GetBytes("<UPDATE_DATA> \n");
            byte[] b = new byte[DATA_PACKET_SIZE];

            try
            {
                // Connects by hostname and port only. ipaddress is not consulted on this path.
                tcs.Connect(this.hostname, this.port);
                ns = tcs.GetStream();

                // If either capability is missing, nothing is sent and the method falls through to
                // return null.
                if (ns.CanWrite && ns.CanRead)
                {                
                    lib_file file_patch = new lib_file(patch_file);
                    long file_size = file_patch.size(patch_file);

                    if (file_size <= 0)
                    {
                        // Returning here still runs the finally block, so the TcpClient is closed
                        // on this early exit too.
                        return null;
                    }

                    /* form the update data header */
                    string checksum        = "checksum_value_here";
                    // Carries four fields only, with no scratch-directory field as in
                    // Send_UPDATE_DATA.
                    string update_header = "<UPDATE_DATA> " + remote_file + " " + file_size+ " " + checksum + "\r\n";

                    SendBytes = ASCII.GetBytes(update_header);

                    /* Send connection request */
                    ns.Write(SendBytes, 0, SendBytes.Length);

                    /* recive a response first */
                    ns.Read(b, 0, b.Length);
                    // The acknowledgement's content is discarded. The Read only makes the upload
                    // wait for the agent's reply.
                    b = null;

                    /* send the binary now */
                    int byte_sent = 0;
                    string str;
                    int i;
                    byte[] sendBuf;
                    // An open failure returns the IOException text, and finally closes the
                    // connection.
                    int ret = file_patch.open(out str);
                    if (ret == 0)
                    {
                        return str;
                    }

                    long block_count = file_size / DATA_PACKET_SIZE;
                    long last_block  = file_size % DATA_PACKET_SIZE;

                    int number_sent_block = 0;                    
                    ret = 0;
                    for (i = 0; i < block_count; i++)
                    {
                        ret = file_patch.readnextblock(out sendBuf, DATA_PACKET_SIZE);
                        if (ret > 0)
                        {
                            byte_sent += DATA_PACKET_SIZE;
                            try
                            {
                                ns.Write(sendBuf, 0, sendBuf.Length);
                            }
                            catch (System.IO.IOException ioe)
                            {
                                file_patch.close();
                                return ioe.Message;
                            }
                            
                        }
                         // Logs the running byte total and block number before incrementing, so
                         // the first log line shows block 0.
                         str = "Read File block   " + byte_sent + " block: " + number_sent_block;
                         Console.WriteLine(str);
                            
                         number_sent_block++; 
                         sendBuf = null;
                    }                    
                                        
                    if (last_block > 0)
                    {
                        // The tail read is sized to the remainder, for example 276 bytes of a
                        // 1300-byte file.
                        ret = file_patch.readnextblock(out sendBuf, (int) last_block);

                        if (ret > 0)
                        {
                            byte_sent += (int) last_block;

                            try
                            {
                                ns.Write(sendBuf, 0, sendBuf.Length);
                            }
                            catch (System.IO.IOException ioe)
                            {
                                file_patch.close();
                                return ioe.Message;
                            }
                        }

                        str = "Last block Read File block   " + byte_sent + " block: " + number_sent_block;
                        Console.WriteLine(str);                        
                        number_sent_block++;
                    }
                    // The file is released here and the socket in finally, so both are closed on
                    // the success path.
                    file_patch.close();

                }
            }
            catch (Exception e)
            {
                // Any other exception during connect or transfer is logged in full, and only its
                // Message is returned.
                Console.WriteLine(e.ToString());
                return e.Message;
            }
            finally
            {
                // Runs on every exit, including the returns inside the try.
                tcs.Close();
            }

            return null;
        }


        public string GetUpdateScriptLog()
        {
            // After a successful Connect this is null. Appending to it with += treats null as
            // empty, so the result is only the received text.
            string retstr = null;

            if (Connect(out retstr) <= 0)
                return retstr;

            Encoding ASCII        = Encoding.ASCII;
            byte[] Sendbytes;
            byte[] b              = new byte[DATA_PACKET_SIZE];

            if (s == null)
                return null;

            // The request ends with a blank line after the tag line.
            Sendbytes = ASCII.GetBytes("<GET_UPDATE_SCRIPT_LOGFILE>\r\n\r\n");

            // Send and Receive here are not wrapped in try blocks, so socket exceptions propagate
            // to the caller.
            s.Send(Sendbytes, Sendbytes.Length, 0);

            int byte_recv;
            // Keeps appending chunks until Receive returns 0 when the peer closes. For example,
            // 512 + 512 + 100 bytes produce a 1124-character log.
            while ((byte_recv = s.Receive(b)) > 0)
            {
                retstr += ASCII.GetString(b, 0, byte_recv);
            }

            return retstr;
        }

        /* Send Sync Request */
        public int SendRequest(string strReq, out string return_str)
        {
            // Does a single Send and a single Receive per request. A reply longer than one Receive
            // or 512 bytes is cut to what the first Receive returns.
            return_str = null;

            // On a failed connect, return_str already holds the connect message from Connect.
            if (Connect(out return_str) <= 0)
                return 0;

            Encoding ASCII              = Encoding.ASCII;
            byte[] Sendbytes            = ASCII.GetBytes(strReq);
            byte[] ReceiveBytes         = new byte[DATA_PACKET_SIZE];

            if (s == null)
                return 0;

            try
            {
                s.Send(Sendbytes, Sendbytes.Length, 0);
            }
            catch (Exception e)
            {
                 // Full exception text, stack trace included, is returned here, unlike the
                 // three-out overload, which returns only Message.
                 return_str = e.ToString();
                 Console.WriteLine(return_str);
                 return 0;
            }


            int bytesRecv               = 0;

            try
            {
                bytesRecv = s.Receive(ReceiveBytes, ReceiveBytes.Length, 0);
            }
            catch (Exception e)
            {
                return_str = e.ToString();
                Console.WriteLine(return_str);
                return 0;
            }

            // Decodes only the bytesRecv bytes received. If the peer closed without sending
            // anything, bytesRecv is 0 and the reply is an empty string.
            return_str    = (ASCII.GetString(ReceiveBytes, 0, bytesRecv));

            ReceiveBytes  = null;
            return 1;
            
        }


        /// <summary>
        /// Keeps the reply in str_release and failure text in str_status. Exactly one of them is
        /// non-empty after a completed call, and both are empty if the agent sent zero bytes.
        /// </summary>
        public int SendRequest(string strReq, out string str_release, out string str_status)
        {  
            str_release = "";
            str_status  = "";

            string retstr;
            if (Connect(out retstr) <= 0)
            {
                str_status = retstr;
                return 0;
            }
            

            Encoding ASCII              = Encoding.ASCII;
            byte[] Sendbytes            = ASCII.GetBytes(strReq);
            byte[] ReceiveBytes         = new byte[DATA_PACKET_SIZE];

            if (s == null)
            {
                // Once Connect has succeeded, s is non-null, so this branch only guards a state
                // Connect does not produce.
                str_status  = "No Socket";
                str_release = "";
                return 0;
            }

            try
            {
                s.Send(Sendbytes, Sendbytes.Length, 0);
            }
            catch (Exception e)
            {
                 str_status  = e.Message;
                 str_release = "";
                 Console.WriteLine(str_status);
                 return 0;
            }


            int bytesRecv               = 0;

            try
            {
                bytesRecv = s.Receive(ReceiveBytes, ReceiveBytes.Length, 0);
            }
            catch (Exception e)
            {
                // Reports only the exception Message, without the stack text that the two-out
                // overload returns.
                str_status  = e.Message;
                str_release = "";
                Console.WriteLine(str_status);
                return 0;
            }

            str_status    = "";
            // str_status is cleared so callers can treat an empty status as success.
            str_release   = (ASCII.GetString(ReceiveBytes, 0, bytesRecv));

            ReceiveBytes  = null;
            return 1;
        }



        /// <summary>
        /// Resolves the name and tries the returned addresses in list order, returning the first
        /// connected socket, or null with rstr set to the error message.
        /// </summary>
        private static Socket connectSocketByHost(string server, int port, out string rstr)
        {
            Socket s           =  null;
            IPHostEntry hostEntry    = null;
            rstr = null;

            try
            {
                /* Get host related information.*/
                hostEntry = Dns.Resolve(server);

                /* Loop through the AddressList to obtain the supported 
                 * AddressFamily. This is to avoid an exception that
                 * occurs when the host IP Address is not compatible with 
                 * the address family. */
                foreach (IPAddress address in hostEntry.AddressList)
                {
                    IPEndPoint ipe = new IPEndPoint(address, port);
                    // Each address gets a socket of its own address family, so IPv4 and IPv6
                    // entries both produce a compatible socket.
                    Socket tempSocket = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                    // Socket.Connect throws on failure, which exits the loop into the catch, so
                    // later addresses are tried only while earlier connects do not throw.
                    tempSocket.Connect(ipe);

                    if (tempSocket.Connected)
                    {
                        s = tempSocket;
                        break;
                    }
                    continue;
                }
            }
            catch (SocketException se)
            {
                // When a failure is caught, s is still null, so the caller sees a null socket
                // together with this message.
                rstr = se.Message;
            }
            catch (Exception excp)
            {
                rstr = excp.Message;
            }
            return s;
        }


        /// <summary>
        /// Parses the text as a literal address and makes one connect attempt, returning the socket
        /// or null with rstr set to the error message.
        /// </summary>
        private static Socket connectSocketbyIP(string ipaddress, int port, out string rstr)
        {
            Socket s               =  null;
            rstr = null;

            try
            {
                // Malformed text makes Parse throw FormatException, which the general catch turns
                // into rstr.
                IPAddress hostAdd      = IPAddress.Parse(ipaddress);

                /* Initializes the IPEndPoint instance that 
                 * represents the remote device that 
                 * the Socket should connect to.*/
                IPEndPoint ipe         = new IPEndPoint(hostAdd, port);
                Socket tempSocket      = new Socket(ipe.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                tempSocket.Connect(ipe);

                if (tempSocket.Connected)
                {
                    s = tempSocket;
                }
            }
            catch (SocketException se)
            {
                // Socket errors are also echoed to the console, which the hostname path does not
                // do.
                Console.WriteLine(@"SocketException caught!!!");
                Console.WriteLine(@"Source : " + se.Source);
                Console.WriteLine(@"Message : " + se.Message);
                rstr = se.Message;

            }
            catch (Exception excp)
            {
                rstr = excp.Message;
            }

            return s;
        }


        /// <summary>
        /// Sends a GETFILE request for conffile and reads until the peer closes, returning all
        /// received text or null on a receive error.
        /// </summary>
        public string GetConfData(string conffile)
        {
            string retstr = null;

            if (Connect(out retstr) <= 0)
                return retstr;

            Encoding ASCII            = Encoding.ASCII;
            byte[]   send_bytes;
            byte[]   receive_bytes    = new byte[DATA_PACKET_SIZE];
            String   recvBuffer       = "";
            // Carries the file name after a single space with no quoting, ending in CRLF.
            String   getFileRequest   = "GETFILE " + conffile + "\r\n";

            if (s == null)
                return null;

            send_bytes                 = ASCII.GetBytes(getFileRequest);
            try
            {
                s.Send(send_bytes, send_bytes.Length, 0);
            }
            catch (Exception e1)
            {
                // A failed send is only logged, and the method still waits for a reply.
                Console.WriteLine(e1.ToString());
            }


            int total_file_bytes_recv   = 0;
            try
            {
                /* recieve size for the file */
                total_file_bytes_recv = s.Receive(receive_bytes, receive_bytes.Length, 0);
            }
            catch (Exception e2)
            {
                Console.WriteLine(e2.ToString());
                return null;
            }

            recvBuffer += (ASCII.GetString(receive_bytes, 0, total_file_bytes_recv));
            byte[] b_file = new byte[DATA_PACKET_SIZE];
            try
            {
                /* recieve the file data, up to the end of the connection */
                while ((total_file_bytes_recv = s.Receive(b_file, DATA_PACKET_SIZE, 0)) > 0)
                {
                    recvBuffer += ASCII.GetString(b_file, 0, total_file_bytes_recv);
                }
            }
            catch (Exception e3)
            {
                Console.WriteLine(e3.ToString());
                // A failure partway through discards any text already received and returns null.
                return null;
            }

            receive_bytes = null;
            b_file        = null;
            return recvBuffer;
        }


        #endregion METHODS
    } /* end  class definition */

/************************** PatcherSocket class end **********************/


/************************** lib_file class defintion begin **********************/
    public class lib_file
    {
        #region FIELDS
        /// <summary>
        /// Path used by open and creat. It is null when the parameterless constructor is used.
        /// </summary>
        private string   filename;
        /// <summary>
        /// The single open stream. It is null until open or creat succeeds, and close sets it back
        /// to null.
        /// </summary>
        private FileStream fs;
        /// <summary>
        /// Byte offset of the next readnextblock. It only increases, so a lib_file reads its file
        /// once from the start.
        /// </summary>
        private int      position;
        /// <summary>
        /// Holds the key most recently set by one of the encode or decode methods, and is then
        /// passed to CreateEncryptor or CreateDecryptor.
        /// </summary>
        private byte[]   key;
        private byte[]   IV;
        #endregion FIELDS


        #region METHODS

        /* Constructor */
        public lib_file()
        {
            position       = 0;
        }

        public lib_file(string f)
        {
            filename       = f;
            position       = 0;
        }


        /* open the file */
        public int open(out string outstr)
        {
            outstr = "";
            try
            {
                // Opens an existing file only. Just IOException is caught, so a permission error
                // propagates to the caller.
                fs = new FileStream(filename, FileMode.Open);
            }
            catch (System.IO.IOException e)
            {
                outstr = e.ToString();
                return 0;
            }
            return 1;
        }


        /* Create the empty file */
        public string creat()
        {
            try
            {
                // CreateNew throws an IOException when the file already exists. The message is
                // returned, and null means the file was created.
                fs  = new FileStream(filename, FileMode.CreateNew);
            }
            catch (System.IO.IOException e)
            {
                return e.ToString();
            }
            return null;
        }


        public string write(byte[] b, int blen)
        {
            try
            {
                // Requires a prior creat or open. It returns null on success and the exception
                // text on an IOException.
                fs.Write(b, 0, blen);
            }
            catch (System.IO.IOException e)
            {
                return e.ToString();
            }
            return null;
        }


        public void close()
        {
            // Must follow a successful open or creat, since fs is dereferenced without a null
            // check.
            fs.Close();
            fs = null;
        }


        /* Read nextblock */
        public int readnextblock(out byte[] buffer, int block_size)
        {
            // The buffer is always block_size long, so a short read leaves zero bytes at its end.
            buffer         = new byte[block_size];
            try
            {
                // Seeks to the cursor before each read, so reads resume at the stored offset even
                // if the stream was moved elsewhere.
                fs.Seek(position, SeekOrigin.Begin);
                fs.Read(buffer, 0, block_size);
                // Advances by the requested size, not by what Read returned. After two 512-byte
                // calls, position is 1024.
                position     += block_size;
            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine("IO Exception: " + e.ToString());
                return 0;
            }
            return 1;
        }



        /// <summary>
        /// Measures the path passed in, not the filename field. It returns 0 when an IOException
        /// such as a missing file occurs.
        /// </summary>
        public long size(string f)
        {
            long retval;
            FileInfo fi = new FileInfo(f);

            try
            {
                retval = fi.Length;
            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine("size exception: {0}\n", e.Message);
                retval = 0;
            }
            fi = null;
            return retval;
        }


        /* Encrypt() : Use  RijndaelManaged class to encrypt */
        public int EncodeFile(string in_file, string out_file)
        {
            // Reads the whole input file in one block and encrypts it with Rijndael in memory,
            // then writes the ciphertext to out_file, which must not already exist. It returns 1
            // on success and 0 on a size, open or create failure.
            lib_file infile = new lib_file(in_file);
            long ret = infile.size(in_file);
            if (ret <= 0)
                return 0;

            System.Text.ASCIIEncoding _encoding = 
                 new System.Text.ASCIIEncoding();
            System.Security.Cryptography.RijndaelManaged _managedAlgorithm =
                 new System.Security.Cryptography.RijndaelManaged();

            // The key and IV come from ASCII literals, so they must encode to 32 and 16 bytes. The
            // key length selects 256-bit Rijndael under the default CBC mode and PKCS7 padding.
            _managedAlgorithm.Key = _encoding.GetBytes(
                "PLACEHOLDER_FILE_KEY_32_BYTES___");  // 32 * 8 = 256 bits
            _managedAlgorithm.IV = _encoding.GetBytes("FILE_IV_16_BYTES");
            // Copies the values into the fields, and CreateEncryptor below reads them back from
            // there.
            this.key = _managedAlgorithm.Key;
            this.IV = _managedAlgorithm.IV;

            byte[] encryptedBytes;
            
            
            System.Security.Cryptography.ICryptoTransform encryptor = 
                    _managedAlgorithm.CreateEncryptor(key, IV);
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

            System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(
                                                                        memoryStream, 
                                                                        encryptor,
                                                                        System.Security.Cryptography.CryptoStreamMode.Write);
            byte[] buffer;
            int igot;
            string str;
            igot  = infile.open(out str);
            if (igot == 0)
                return 0;

            // The whole file is read as a single block, with the long size cast to int for the
            // buffer length.
            igot = infile.readnextblock(out buffer, (int) ret);
            cryptoStream.Write(buffer, 0, buffer.Length);
            // FlushFinalBlock adds PKCS7 padding. 1300 bytes become 1312, and a 16-aligned 1296
            // also becomes 1312 because a full padding block is added.
            cryptoStream.FlushFinalBlock();
            encryptedBytes = memoryStream.ToArray();

            lib_file out_patch = new lib_file(out_file);
            // A non-null return means creation failed, usually because out_file exists. The input
            // is closed and nothing is written.
            if (out_patch.creat() != null)
            {
                infile.close();
                return 0;
            }
            out_patch.write(encryptedBytes, encryptedBytes.Length);
            out_patch.close();
            out_patch = null;
            
            infile.close();
            infile = null;

            return 1;
        }

        /// <summary>
        /// Mirrors EncodeFile with the same key and IV. It decrypts the whole input in memory and
        /// writes the plaintext to a new out_file. Wrong key material or damaged input makes
        /// FlushFinalBlock throw, and nothing catches it here.
        /// </summary>
        public int DecodeFile(string in_file, string out_file)
        {

            lib_file infile   = new lib_file(in_file);
            long     retsize  = infile.size(in_file);

            if (retsize <= 0)
                return 0;

            byte[] download_bytes;
            int ret;
            string str;

            // The input is opened before the crypto setup, so a failed open returns 0 without
            // creating any cipher objects.
            ret = infile.open(out str);
            if (ret == 0)
                return 0;

            System.Text.ASCIIEncoding _encoding = 
                new System.Text.ASCIIEncoding();
            System.Security.Cryptography.RijndaelManaged _managedAlgorithm =
                new System.Security.Cryptography.RijndaelManaged();
            // The key and IV must match EncodeFile byte for byte, or the padding check in
            // FlushFinalBlock fails.
            _managedAlgorithm.Key = 
                _encoding.GetBytes("PLACEHOLDER_FILE_KEY_32_BYTES___");
           
            _managedAlgorithm.IV = _encoding.GetBytes("FILE_IV_16_BYTES");
            this.key = _managedAlgorithm.Key;
            this.IV = _managedAlgorithm.IV;

            byte[] decryptedBytes;
            System.Security.Cryptography.ICryptoTransform unencryptor = 
                    _managedAlgorithm.CreateDecryptor(key, IV);
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();

            System.Security.Cryptography.CryptoStream cryptoStream = 
                    new System.Security.Cryptography.CryptoStream(memoryStream, 
                                unencryptor, 
                                System.Security.Cryptography.CryptoStreamMode.Write);

            // Reads the whole ciphertext in one block. Its length should be a multiple of 16, as
            // EncodeFile produces.
            ret = infile.readnextblock(out download_bytes, (int) retsize);

            cryptoStream.Write(download_bytes, 0, download_bytes.Length);
            // Removes the PKCS7 padding, so a 1312-byte ciphertext from a 1300-byte file decrypts
            // back to 1300 bytes.
            cryptoStream.FlushFinalBlock();
            decryptedBytes = memoryStream.ToArray();

            lib_file out_patch = new lib_file(out_file);
            // As in EncodeFile, an existing out_file stops the write and returns 0.
            if (out_patch.creat() != null)
            {
                infile.close();
                return 0;
            }
            out_patch.write(decryptedBytes, decryptedBytes.Length);
            out_patch.close();
            out_patch = null;

            infile.close();
            infile = null;

            return 1;
        }


        // Encrypt bytes into bytes using AES
        public int EncodeByte(byte[] in_bytes, out byte[] out_bytes)
        {
            // Encrypts a byte array in memory with 128-bit AES-sized Rijndael in CBC mode using a
            // fixed key and IV. It always returns 1 unless an exception propagates.
            System.Text.ASCIIEncoding _encoding = 
                  new System.Text.ASCIIEncoding();

            System.Security.Cryptography.RijndaelManaged _managedAlgorithm = 
                new System.Security.Cryptography.RijndaelManaged();
            _managedAlgorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
            // Zeros padding pads up to the next 16 bytes and adds nothing when aligned. 20 bytes
            // become 32 and 16 stay 16, so trailing zero bytes cannot be told apart from padding
            // on decryption.
            _managedAlgorithm.Padding = System.Security.Cryptography.PaddingMode.Zeros;
            _managedAlgorithm.BlockSize = 128;
            // KeySize is set before Key, so the 16-byte literal below matches the 128-bit size.
            _managedAlgorithm.KeySize   = 128;
            _managedAlgorithm.Key = _encoding.GetBytes("BYTE_KEY_16BYTES");
            _managedAlgorithm.IV  = _encoding.GetBytes("BYTE_IV_16_BYTES");
            this.key = _managedAlgorithm.Key;
            this.IV = _managedAlgorithm.IV;


            System.Security.Cryptography.ICryptoTransform encryptor     = _managedAlgorithm.CreateEncryptor(key, IV);
            System.IO.MemoryStream ms      = new System.IO.MemoryStream();

            // Create en encrypted stream based on the
            // memory stream and the encryptor above
            System.Security.Cryptography.CryptoStream cs    = new System.Security.Cryptography.CryptoStream(ms, 
                                                         encryptor, 
                                                         System.Security.Cryptography.CryptoStreamMode.Write);

            // Writing and then calling FlushFinalBlock are both needed. Without the flush, the
            // last partial block would never reach ms.
            cs.Write(in_bytes, 0, in_bytes.Length);
            cs.FlushFinalBlock();

            // All done - the memory stream 
            // holds the message in its encrypted form.
            out_bytes = ms.ToArray();

            return 1;
        }

        #endregion METHODS

    }  /* end class lib_file */

/************************** lib_file class defintion end **********************/

    public enum OP_TYPE
    {
        /// <summary>
        /// This is the value ShowProgressArgs starts with.
        /// </summary>
        OP_UPDATE,
        OP_GET_IDENTIFIER
    }

    /// <summary>
    /// Carries status, host and position data in public mutable fields, so a handler can read them
    /// and set cancel on the same instance.
    /// </summary>
    public class ShowProgressArgs : EventArgs
    {
        public string str_status;
        public string str_release;
        public string str_ipaddress;
        public string str_hostname;
        /// <summary>
        /// The constructor does not set this field, so it stays null until assigned.
        /// </summary>
        public string str_nexthost;
        public int    index;
        /// <summary>
        /// A writable flag, so an event handler can set it and whoever raised the event can read it
        /// back afterwards.
        /// </summary>
        public bool   cancel;
        public OP_TYPE otype;

        /// <summary>
        /// Starts the strings as empty rather than null, except str_nexthost, with index 0, cancel
        /// false and the operation set to OP_UPDATE.
        /// </summary>
        public ShowProgressArgs()
        {
            str_release = "";
            str_status  = "";
            str_ipaddress = "";
            str_hostname  = "";
            index         = 0;
            cancel        = false;
            otype         = OP_TYPE.OP_UPDATE;
        }
    }

}
