/*
 * Answers whether any signed-in gamer holds a given privilege: inviting, which needs communication
 * with everyone plus online sessions; online sessions; or content purchase. Each check comes in
 * two forms. The plain form returns at the first match. The out form scans every gamer, collects
 * all matches into a new list and returns true when that list is not empty.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace BrariRa.Go {
    /// <summary>
    /// Class that manages the gamer privileges
    /// </summary>
    public static class GamerPrivilegeManager {
        /// <summary>
        /// Returns false when no gamer is signed in.
        /// </summary>
        public static bool OneCanInvite() {
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i) {
                // Communication must be open to everyone, not just friends, as well as online
                // sessions being allowed.
                if (Gamer.SignedInGamers[i].Privileges.AllowCommunication == GamerPrivilegeSetting.Everyone &&
                    Gamer.SignedInGamers[i].Privileges.AllowOnlineSessions) {
                        return true;
                }
            }
            return false;
        }

        public static bool OneCanInvite(out List<SignedInGamer> gamers) {
            bool ret = false;            
            // The list is always created, so callers get an empty list rather than null when
            // nobody qualifies.
            gamers = new List<SignedInGamer>();            
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i) {
                if (Gamer.SignedInGamers[i].Privileges.AllowCommunication == GamerPrivilegeSetting.Everyone &&
                    Gamer.SignedInGamers[i].Privileges.AllowOnlineSessions) {
                    ret = true;
                    gamers.Add(Gamer.SignedInGamers[i]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Only online sessions are checked; communication settings are ignored here.
        /// </summary>
        public static bool OneCanHaveOnlineSessions() {
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i) {
                if (Gamer.SignedInGamers[i].Privileges.AllowOnlineSessions) {
                    return true;
                }
            }
            return false;
        }

        public static bool OneCanHaveOnlineSessions(out List<SignedInGamer> gamers) {
            bool ret = false;            
            gamers = new List<SignedInGamer>();            
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i) {
                if (Gamer.SignedInGamers[i].Privileges.AllowOnlineSessions) {
                    ret = true;
                    gamers.Add(Gamer.SignedInGamers[i]);
                }
            }
            return ret;
        }

        /// <summary>
        /// Purchase permission alone decides the result.
        /// </summary>
        public static bool OneCanPurchaseContent() {
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i) {
                if (Gamer.SignedInGamers[i].Privileges.AllowPurchaseContent) {
                    return true;
                }
            }
            return false;
        }

        public static bool OneCanPurchaseContent(out List<SignedInGamer> gamers) {
            bool ret = false;            
            gamers = new List<SignedInGamer>();            
            for (int i = 0; i < Gamer.SignedInGamers.Count; ++i) {
                if (Gamer.SignedInGamers[i].Privileges.AllowPurchaseContent) {
                    ret = true;
                    gamers.Add(Gamer.SignedInGamers[i]);
                }
            }
            return ret;
        }
    }
}
