/*
 * Map pin contracts: a position with accuracy and a flag for whether coordinates exist, plus the
 * object id the pin refers to.
 */
using MongoDB.Bson;

namespace garsaro.shared.ViewModel
{
    public interface IPinForMap
    {
        double Accuracy{ get;  }
        double Longitude{ get;  }
        double Lattitude{ get;  }
        bool HasLonLat{ get;  }
    }
    public interface ICrossMapPin
    {
        IPinForMap PinPosition { get; }
        ObjectId PinObjectIdReferrer { get;  }
    }
}
