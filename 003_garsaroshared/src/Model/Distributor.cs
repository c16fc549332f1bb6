/*
 * A stored Mongo object that adds only a name to its base fields.
 */
using garsaro.shared.BaseClasses;
using garsaro.shared.Transport;

namespace garsaro.shared.Model
{
	public class Distributor : MongoObjectBase
	{
		public string Name { get; set; }
	}
}
