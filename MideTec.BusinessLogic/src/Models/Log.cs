using MideTec.BusinessLogic.Enums;
using System;

namespace MideTec.BusinessLogic.Models
{
	/// <summary>
	/// Single log entry; Message, ObjectName and ComplexName are carried as text, not as ids.
	/// </summary>
	public class Log
	{
		public DateTime Date { get; set; }

		/// <summary>
		/// описание типа ошибки.
		/// </summary>
		public string Message { get; set; }
		/// <summary>
		/// имя объекта, с которым связана запись в логе.
		/// </summary>
		public string ObjectName { get; set; }
		/// <summary>
		/// имя видеокомплекса, с которым связана запись в логе.
		/// </summary>
		public string ComplexName { get; set; }
	}
}
