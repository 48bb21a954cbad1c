// Stand-in for Tacticsoft's TableViewCell: a row's view; cells with the same reuseIdentifier can be reused for other rows.
using UnityEngine;

namespace Tacticsoft
{
    public class TableViewCell : MonoBehaviour
    {
        public virtual string reuseIdentifier
        {
            get { return GetType().Name; }
        }
    }
}
