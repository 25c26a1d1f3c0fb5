/*
 * Simulates a device without hardware: every operation succeeds at once and returns fixed sample
 * users, templates and one event.
 */
using System;
using Newtonsoft.Json.Linq;

namespace lantavex
{
    public class Dummy : NativeDevice
    {
        public Dummy(JObject c) : base(c)
        {
            verboseDEBUG("Init Dummy");
        }

        public override void GetInfo(JObject info)
        {
            info.Add("teste", "1");
        }

        public override DateTime GetTime()
        {
            DateTime r = DateTime.Now;
            verboseINFO("GetTime: "+r.ToString());
            return r;
        }

        public override bool SetTime(int diff)
        {
            return true;
        }

        /// <summary>
        /// Records code 0 for each user but returns a count of 0.
        /// </summary>
        public override int SendUsers(JArray users,JArray results)
        {
            foreach (JObject user in users)
                AddResult(user, results, 0);
            return 0;
        }

        public override JArray GetUsers()
        {
            JArray users = new JArray();
            JObject user=new JObject();
            user.Add("nome","Julia Nonononononno nonononononononon");
            user.Add("pis", "12312311151515");
            users.Add(user);
            return users;
        }

        public override int SendBio(JArray users, JArray results)
        {
            foreach (JObject user in users)
                AddResult(user, results, 0);
            return 0;
        }

        /// <summary>
        /// Adds a "templates" object to each user. JObject.Add throws if the user already has that
        /// key.
        /// </summary>
        public override int GetBio(JArray users)
        {
            foreach (JObject user in users)
            {
                JObject templ = new JObject();
                templ.Add("template", "98260164");
                user.Add("templates", templ);
            }
            return 0;
        }

        /// <summary>
        /// Appends one fixed event. currentNSR is only logged.
        /// </summary>
        public override int GetEvents(JArray offs)
        {
            verboseINFO("Consulta NSR: " + currentNSR.ToString());
            JObject de = new JObject();
            de.Add("datahora", "2021-11-08 14:16:01");
            de.Add("pis", "12312311151515");
            offs.Add(de);
            return 0;
        }

   }
}
