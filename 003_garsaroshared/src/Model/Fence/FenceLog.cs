/*
 * Records one fence event at a location: its time, type and state, and the Garsaros and gate ids
 * involved.
 */
using MongoDB.Bson;
using garsaro.shared.BaseClasses;
using garsaro.shared.Transport;
using System;
using System.Collections.Generic;

namespace garsaro.shared.Model.Fence
{
	public class FenceLog : MongoObjectBase
	{
		public ObjectId LocationID { get; set; }
		public DateTime Stamp { get; set; }
		public List<string> Garsaros { get; set; }
		public List<ObjectId> GateIDs { get; set; }

		public FenceType Type { get; set; }
		public FenceState State { get; set; }
	}
}
