using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Pinger2009
{
    /// <summary>
    /// One address of the list. StartPing pings it on a background thread of its own, again
    /// and again, with the options in OptionsVars; the form's timer reads LastReply and LogQueue.
    /// </summary>
    public class IPPackage
    {
        public IPAddress IP;
        public string Description;
        public bool IsOperating;
        public string LastReply;
        public Queue<string> LogQueue;

        private object locker;
        // Counts the starts. A loop whose start is no longer the latest ends, so a stop followed
        // by a start never leaves two loops on one address.
        private int round;

        public IPPackage(string ip, string description, Pinger2009 form, int index)
        {
            IP = IPAddress.Parse(ip);
            Description = description;
            // A row that was never started is painted as stopped once the timer runs.
            LastReply = "Stopped";
            LogQueue = new Queue<string>();
            locker = new object();
        }

        public bool StartPing()
        {
            Thread thread;
            lock (locker)
            {
                if (IsOperating)
                {
                    return false;
                }
                IsOperating = true;
                LastReply = "Pinging...";
                round++;
                thread = new Thread(PingLoop);
                thread.IsBackground = true;
                thread.Start(round);
            }
            return true;
        }

        public bool StopPing()
        {
            lock (locker)
            {
                if (IsOperating == false)
                {
                    return false;
                }
                IsOperating = false;
                LastReply = "Stopped";
                // Wakes the loop from its wait between pings.
                Monitor.PulseAll(locker);
            }
            return true;
        }

        private void PingLoop(object myRound)
        {
            using (Ping ping = new Ping())
            {
                while (true)
                {
                    string reply;
                    try
                    {
                        reply = ping.Send(IP, (int)(OptionsVars.TimeOut * 1000), new byte[(int)OptionsVars.PacketSize],
                            new PingOptions((int)OptionsVars.TTL, false)).Status.ToString();
                    }
                    catch (Exception e)
                    {
                        reply = e.Message;
                    }
                    lock (locker)
                    {
                        // A reply that arrives after Stop is dropped, so it can't overwrite "Stopped".
                        if (IsOperating == false || round != (int)myRound)
                        {
                            return;
                        }
                        LastReply = reply;
                        if (reply != "Success" && OptionsVars.Log)
                        {
                            LogQueue.Enqueue(reply);
                        }
                        Monitor.Wait(locker, (int)(OptionsVars.LoopPeriod * 1000));
                        if (IsOperating == false || round != (int)myRound)
                        {
                            return;
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            return IP.ToString() + " (" + Description + ")";
        }
    }
}
