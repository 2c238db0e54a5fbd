using MELNEMEX.TestProject.Entity;
using MELNEMEX.Framework.ControlUtil;

namespace MELNEMEX.TestProject.IDAL
{
    /// <summary>
    /// 表T_Customer的数据访问接口
    /// </summary>
    public interface ICustomer : IBaseDAL<CustomerInfo>
    {
    }
}
