/*
 * Reads the Init service's Data block into flags for forced update, resending failed calls and
 * maintenance, a retry count for dynamic loading, and a support address string. A null input is
 * logged and leaves the defaults; the initializer's retry count of 3 is replaced whenever Data is
 * read.
 */
using System;
using UnityEngine;

// An Item as instantiated by the Init Service
public class InitItem {
    public bool forcedUpdate;
    public bool resendFailedCalls;
    public bool isDownToMaintenance;
    public string supportMailAddresses;

    public int maxRetriesForDynamicLoading = 3;
		public InitItem(JSONObject jsonObj) {
			if (jsonObj == null) {
				Debug.LogError("InitItem: jsonObj null");
				return;
			}
            string error = jsonObj["Error"].str;

            JSONObject dataJsonObj = jsonObj["Data"];

            forcedUpdate = dataJsonObj["ForceUpdate"].b;
            resendFailedCalls = dataJsonObj["ResendFailedCalls"].b;
            isDownToMaintenance = dataJsonObj["IsDownToMaintenance"].b;

            maxRetriesForDynamicLoading = (int)dataJsonObj["MaxRetriesForDynamicLoading"].n;

            // SupportAddress is used when present; otherwise the SupportEmail key is read instead.
            if (dataJsonObj.HasField("SupportAddress"))
            {
                supportMailAddresses = dataJsonObj["SupportAddress"].str;
            }
            else
            {
                supportMailAddresses = dataJsonObj["SupportEmail"].str;
            }

            // Each "; " separator becomes a comma, so "a; b" turns into "a,b".
            supportMailAddresses = supportMailAddresses.Replace("; " , ",");
		}

		public override string ToString() {
            return "ForceUpdate: " + forcedUpdate + " IsDownToMaintenance: " + isDownToMaintenance + " MaxRetriesForDynamicLoading: " + maxRetriesForDynamicLoading + " ResendFailedCalls: " + resendFailedCalls;
		}
}
