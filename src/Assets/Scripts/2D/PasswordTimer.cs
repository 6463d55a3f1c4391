using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Este script se encarga de gestionar como funciona la imagen en la que aparece un password
/// durante un tiempo
/// </summary>
public class PasswordTimer : MonoBehaviour
{
    #region VARIABLES

    //Constantes
    const float ENTERTIME = 1.0f;
    const float OUTOFCANVAS_X = -180;

    [SerializeField]
    private Image _ImageTimer;
    [SerializeField]
    Text _PasswordText;
    //Variables
    float _time; //tiempo delarrollo
    float _elapsed;//tiempos pasado
    bool _active;//True si esta activo

    MinigamePasword _minigamePass;
    #endregion

    #region METODOS UNITY

    void Awake()
    {
        
    }

    void Start()
    {
        
    }

    void Update()
    {
        if (!_active)
            return;

        if (_elapsed > _time)
            HidePassword();

        _elapsed += Time.deltaTime;
        _ImageTimer.fillAmount = _elapsed / _time;
    }

    void OnEnable()
    {
        
    }

    #endregion

    #region METODOS PUBLICOS

    /// <summary>
    /// Inicia el temporizador para mostrar el pasworld
    /// </summary>
    /// <param name="time"></param>
    /// <param name="password"></param>
    public void StartTimer(float time,string password)
    {
        _minigamePass = (MinigamePasword)FindObjectOfType(typeof(MinigamePasword));

        //Lo ponemos en la posición fuera de la camara para que se introduzca
        transform.position = new Vector3(OUTOFCANVAS_X, transform.position.y, transform.position.z);

        _time = time;
        _elapsed = 0;
        _ImageTimer.fillAmount = 0;
        _PasswordText.text = password;
        _active = true;

        //Iniciamos el movimiento hacia la posicion inicial
        iTween.MoveTo(this.gameObject, iTween.Hash(
            "x",0,
            "time", PasswordTimer.ENTERTIME,
            "easetype", iTween.EaseType.easeOutBack));
    }

    #endregion

    #region METODOS PRIVADOS

    /// <summary>
    /// Hace que se oculte de nuevo la imagen y activa los botones del teclado
    /// </summary>
    void HidePassword()
    {
        //Movemos la iamgen para que desaparezca 
        iTween.MoveTo(this.gameObject, iTween.Hash(
            "x", OUTOFCANVAS_X,
            "time", PasswordTimer.ENTERTIME,
            "easetype", iTween.EaseType.easeInSine));
        _minigamePass.EnableButtonPress();
        _active = false;
    }

    #endregion
}
