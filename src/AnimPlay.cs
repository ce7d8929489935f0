/*
 * Mirrors a character's animation state in cached fields and pushes each change to the Animator as
 * a named parameter. Every property setter writes the Animator first and then the cache, while
 * getters read only the cache, so Animator parameters stay in step only when values change through
 * the properties.
 */
using UnityEngine;
using System.Runtime;
namespace MyCode
{
	/// <summary>
	/// 动画播放模块
	/// </summary>
	public class AnimPlay : MonoBehaviour
	{
		//动画组件
		[SerializeField]private Animator animator;
		/// <summary>
		/// Looked up lazily with GetComponent on first use when nothing was assigned in the
		/// inspector; Unity's null check also treats a destroyed Animator as missing.
		/// </summary>
		public Animator Animator
		{
			get
			{
				if (animator == null)
				{
					animator = GetComponent<Animator>();
					return animator;
				}
				else
				{
					return animator;
				}
			}

			set
			{
				animator = value;
			}
		}
		//武器类型 0成空手
		[SerializeField]private uint weapontype;
		public uint Weapontype
		{
			get
			{
				return weapontype;
			}
			set {
				// The uint is cast to int for the Animator, so values above int.MaxValue arrive as
				// negative numbers.
				Animator.SetInteger("Weapon", (int)value);
				weapontype = value;
			}
		}
		//蹲起
		[SerializeField]private bool crouch;
		public bool Crouch
		{
			get
			{
				return crouch;
			}
			set {
				Animator.SetBool("Crouch", value);
				crouch = value;
			}
		}
		//跳跃
		[SerializeField]private bool jump;
		public bool Jump
		{
			get
			{
				return jump;
			}
			set {
				Animator.SetBool("Jump", value);
				jump = value;
			}
		}
		//持有武器
		[SerializeField]private bool hold;
		public bool Hold
		{
			get
			{
				return hold;
			}
			set {
				Animator.SetBool("Hold", value);
				hold = value;
			}
		}
		//重装武器
		[SerializeField]private bool reload;
		public bool Reload
		{
			get
			{
				return reload;
			}
			set {
				Animator.SetBool("Reload", value);
				reload = value;
			}
		}
		//坐在车里面
		public bool incar;
		/// <summary>
		/// Writing the public incar field directly changes the cached value without touching the
		/// InCarSite parameter.
		/// </summary>
		public bool InCar
		{
			get
			{
				return incar;
			}
			set
			{
				if (value)
				{
					Animator.SetBool("InCarSite", true);
					incar = true;
				}
				else
				{
					Animator.SetBool("InCarSite", false);
					incar = false;
				}
			}
		}
		//水平动画
		private float moveH;
		public float MoveH
		{
			get
			{
				return moveH;
			}
			set {
				Animator.SetFloat("MoveH", value);
				moveH = value;
			}
		}
		//垂直动画
		private float moveV;
		public float MoveV
		{
			get
			{ return moveV; }
			set { Animator.SetFloat("MoveV", value);
				moveV = value;
			}
		}
	}
}
