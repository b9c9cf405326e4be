using UnityEngine;

/* This file is generated automatically from the server.
 * Don't change it, because the changes would be overridden on the next code generation.
 */
public class FindOrCreateGameDTO : ObvoVan.CDTOBase {
    /// <summary>
    /// FriendKey is only set when a friend is invited; CourseKey picks the course.
    /// </summary>
    public string CourseKey;
    public string FriendKey;
    
    public FindOrCreateGameDTO() {
        ServerClassName = "com.obvovan.microgolfmulti.server.event.game.dto.FindOrCreateGameDTO";
    }
}
