using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class NotifyInvitedGameDTO : ObvoVan.CDTOBase {
	public UserDTO From;
	public string GameKey;
	public string CourseKey;
	private Course m_course;
	/// <summary>
	/// Looked up lazily from the local DB by CourseKey and cached; stays null and logs an error
	/// each time if the key is unknown.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore] public Course Course {
		get {
			if(m_course == null) {
				m_course = ObvoVan.Gem.LocalDB.Get<Course>(CourseKey);
				if(m_course == null) {
					UnityEngine.Debug.LogError("[NotifyInvitedGameDTO] Can't find the Course object for key '" + CourseKey + "'");
				}
			}
			
			return m_course;
		}
	}
    
    public NotifyInvitedGameDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.notify.dto.NotifyInvitedGameDTO";
    }
    
    /// <summary>
    /// Clears the cached course so a reused DTO looks it up again.
    /// </summary>
    public override void Destroy() {
        From = null;
		m_course = null;
    }
}
