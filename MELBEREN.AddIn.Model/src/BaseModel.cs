/*
 * Abstract base that makes each derived model supply a settable string Code identifying it.
 */
namespace MELBEREN.AddIn.Model
{
    public abstract class BaseModel
    {
        /// <summary>
        /// 返回模型的标识
        /// </summary>
        public abstract string Code { get; set; }

        public BaseModel()
        {
        }
    }
}
