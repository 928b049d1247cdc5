using UnityEngine;

namespace XMLTable
{
    /// <summary>
    /// Rows are filled without InitTableStringProperty, unlike the other tables.
    /// </summary>
    public class InappTable : TableBase
    {
        public InappTable()
        {
        }

        public virtual int type { get; set; }				//상품타입 (추가시 SVServer-Script / SVHttpsServer-Apache-MySql 수정 필요)
        public virtual string sku { get; set; }				//상품아이디, 인덱스
        public virtual int price { get; set; }				//가격확인용
        public virtual string adjustToken { get; set; }		//Adjust Token
    }
}
