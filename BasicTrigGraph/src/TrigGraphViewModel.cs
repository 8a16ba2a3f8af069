/*
 * Holds the UI state of a trigonometric graph screen: which of sin, cos and tan is selected, which
 * angle is chosen, and the texts and visuals derived from them. Angles arrive from unit-circle
 * clicks, graph clicks or typed values, and each path ends in ApplyExactAngle when the angle
 * reduces to a special π multiple, or in ApplyApproxAngle otherwise. Both update CurrentTrig, mark
 * the matching special-angle button and raise SelectionChanged. Changing SelectedFunction rebuilds
 * the buttons, reapplies the selection, refreshes the info panel and raises FunctionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NumberSystem;
using Trigonometry;

namespace BasicTrigGraph
{
    /// <summary>
    /// 어떤 삼각함수를 그린 그래프인지
    /// 어떤 것을 선택해서 사인, 코사인, 탄젠트 값을 알았는지를 다룬다
    /// </summary>
    public enum TrigFunctionKind
    {
        Sin,    // 사인 함수 (주기 2π)
        Cos,    // 코사인 함수 (주기 2π)
        Tan,    // 탄젠트 함수 (주기 π, 점근선 x = π/2 + nπ)
    }

    public sealed partial class SpecialAngleButtonVm : ObservableObject
    {
        /// <summary>
        /// The π coefficient this button stands for; UpdateSpecialAngleSelection compares it with
        /// the chosen angle to decide whether the button is selected.
        /// </summary>
        public Rational PiCoefficient { get; init; }

        [ObservableProperty] private bool isSelected;

        public FrameworkElement RadianVisual { get; init; } = null!;
        public FrameworkElement DegreeVisual { get; init; } = null!;
        /// <summary>
        /// Set once when the buttons are built; RebuildSpecialAngleButtons makes it false for
        /// points on the y axis while Tan is selected.
        /// </summary>
        public bool IsEnabled { get; init; } = true;
    }

    public sealed partial class FunctionButtonVm : ObservableObject
    {
        public TrigFunctionKind Kind { get; init; }

        [ObservableProperty] private bool isSelected;

        public string Label { get; init; } = "";
    }

    /// <summary>
    /// ViewModel입니다.
    /// 이것은 View와 Model 사이에 위치해 UI상태를 중계한다는 의미입니다.
    /// </summary>
    public partial class TrigGraphViewModel : ObservableObject
    {
        public TrigGraphViewModel()
        {
            // The backing field of SelectedFunction already defaults to Sin, so no change callback
            // runs here; the Sin button is therefore marked selected by hand.
            IsDegreeAngleInput = false;

            FunctionButtons.Add(new FunctionButtonVm
            {
                Kind = TrigFunctionKind.Sin,
                Label = "Sin x",
                IsSelected = true
            });

            FunctionButtons.Add(new FunctionButtonVm
            {
                Kind = TrigFunctionKind.Cos,
                Label = "Cos x"
            });

            FunctionButtons.Add(new FunctionButtonVm
            {
                Kind = TrigFunctionKind.Tan,
                Label = "Tan x"
            });

            // The buttons must exist before the first ApplyExactAngle, or
            // UpdateSpecialAngleSelection would find nothing to mark for 0 rad.
            RebuildSpecialAngleButtons();
            ApplyExactAngle(Rational.Zero);   // 초기값: 0 rad
        }

        #region 기본 상태

        // 도(degree) 입력의 on/off
        [ObservableProperty] private bool isDegreeAngleInput;

        // IsRadianAngleInput = isDegreeAngleInput의 역(!)
        public bool IsRadianAngleInput
        {
            get => !IsDegreeAngleInput;
            // Only true is acted on: assigning false leaves IsDegreeAngleInput unchanged, so the
            // radian flag can only be switched off by turning degree input on.
            set { if (value) IsDegreeAngleInput = false; }
        }

        /// <summary>
        /// IsRadianAngleInput has no backing field, so its change notice is raised here whenever
        /// the degree flag flips.
        /// </summary>
        partial void OnIsDegreeAngleInputChanged(bool value) => OnPropertyChanged(nameof(IsRadianAngleInput));

        // 어떤 함수가 선택되었는지
        // ObservableProperty 어트리뷰트를 사용해 SelectedFunction의 값이 바뀌면
        // OnSelectedFunctionChanged가 자동으로 호출된다.
        [ObservableProperty] private TrigFunctionKind selectedFunction = TrigFunctionKind.Sin;

        #endregion

        #region 현재 선택 상태

        // 특수 각도 버튼 목록
        public ObservableCollection<SpecialAngleButtonVm> SpecialAngleButtons { get; } = new();
        
        // 함수 버튼 목록
        public ObservableCollection<FunctionButtonVm> FunctionButtons { get; } = new();

        // 현재 계산의 모든 근거를 가진 CoordinateTrig: 가장 중요
        public CoordinateTrig CurrentTrig { get; } = new();

        // 현재(선택된) 라디안 값 (초기값 0)
        public double SelectedRadian { get; private set; }

        // 해를 각도로 지정했는지 여부
        public bool HasSelection { get; private set; }

        // 그래프 가시 영역 (GraphView가 매번 갱신)
        public double VisibleXStart { get; set; }
        /// <summary>
        /// The view writes these before AsymptoteText or RebuildAsymptoteVisuals reads them; only
        /// asymptotes inside this range are reported.
        /// </summary>
        public double VisibleXEnd { get; set; }

        public event EventHandler? FunctionChanged;   // 선택된 함수가 바뀌었을 때
        public event EventHandler? SelectionChanged;   // 선택된 각도(해)가 바뀌었을 때

        #endregion
        #region FunctionChanged

        #region 선택한 Trig 관련 함수

        // 수식 텍스트용: "sin", "cos", "tan"
        public string FunctionName
        {
            get
            {
                // Any kind other than Sin or Cos falls to "tan".
                return SelectedFunction switch
                {
                    TrigFunctionKind.Sin => "sin",
                    TrigFunctionKind.Cos => "cos",
                    _ => "tan"
                };
            }
        }

        // MathBox 초기 표시 문자열: 예) f(x) = tan(x)
        public string FunctionTemplateText => $"f(x) = {FunctionName}(x)";

        #endregion

        // X축 버튼(함수 선택 버튼) 눌렀을 때 함수 선택하고 특수각도 버튼 갱신
        [RelayCommand]
        private void SelectFunction(FunctionButtonVm? btn)
        {
            if (btn is null) return;
            SelectedFunction = btn.Kind;
        }

        #endregion


        /// <summary>
        /// 선택된 각도의 π 계수 (근사 각도이면 null)
        /// </summary>
        public Rational? SelectedPiCoefficient { get; private set; }
        
        #region Angle Command & 그래프 클릭

        // 특수각도 버튼 눌렀을 때
        [RelayCommand]
        private void SelectAngle(SpecialAngleButtonVm? btn)
        {
            if (btn is null) return;

            // Shows an information message and returns; no angle or button state is changed by
            // this command.
            MessageBox.Show("회원 전용 기능입니다.", "기능 제한", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        // 그래프 클릭으로 각도 선택 시
        public void SelectFromCircleClick(double clickedX, double clickedY)
        {
            // 원점에 가까우면 무시
            if (Math.Abs(clickedX) < 1e-9 && Math.Abs(clickedY) < 1e-9) return;

            // atan2(y, x): 원점 대비 각도를 라디안으로 계산
            double radian = Math.Atan2(clickedY, clickedX);

            // 도로 변환해보고 5도 이내면 특수 각도로 스냅
            double degree = radian * 180.0 / Math.PI;
            // Atan2 returns values in (-π, π], so negative degrees are moved into [0, 360) before
            // snapping.
            if (degree < 0) degree += 360.0;
            double snappedDeg = Math.Round(degree / 15.0) * 15.0;

            // Within 5° of a multiple of 15 the angle is treated as special: 47° snaps to 45
            // (difference 2) and becomes exact, while 52° rounds to 45 with difference 7 and stays
            // approximate. The % 360 maps a snap to 360 back to 0.
            if (Math.Abs(degree - snappedDeg) <= 5.0)
            {
                var special = SpecialAngleTrigonometry.FromDegree((long)snappedDeg % 360);
                if (special.IsValid)
                {
                    ApplyExactAngle(special.NormalizedPiCoefficient);
                    return;
                }
            }

            // snapping X
            double normalizedRadian = degree * Math.PI / 180.0;
            // The approximate angle uses the normalized [0, 2π) value rather than the raw Atan2
            // result.
            ApplyApproxAngle(normalizedRadian);
        }

        public void SelectFromGraphClick(double clickedX)
        {
            // clickedX = 이미 라디안 단위의 X 좌표 (Graph의 X 좌표가 라디안)
            double radian = clickedX;

            // 도수법으로 변환해서 특수각(15 배수)에 스냅
            double degree = radian * 180.0 / Math.PI % 360.0;
            if (degree < 0) degree += 360.0;

            double snappedDeg = Math.Round(degree / 15.0) * 15.0;

            // The snapping tolerance here is 3°, tighter than the 5° used for unit-circle clicks.
            if (Math.Abs(degree - snappedDeg) <= 3.0)
            {
                var special = SpecialAngleTrigonometry.FromDegree((long)snappedDeg);
                if (special.IsValid)
                {
                    ApplyExactAngle(special.NormalizedPiCoefficient);
                    return;
                }
            }

            // The unreduced x is kept, so an approximate selection stays at the clicked period of
            // the graph instead of moving into the first period.
            ApplyApproxAngle(radian);
        }

        #endregion

        #region 특수각도 버튼 갱신

        /// <summary>
        /// Replaces every button with a fresh view model whose IsSelected is false, so callers must
        /// reapply the selection afterwards.
        /// </summary>
        private void RebuildSpecialAngleButtons()
        {
            SpecialAngleButtons.Clear();

            foreach (var val in SpecialAngleTrigonometry.AllSpecialAngles())
            {
                // tan은 90도, 270도가 정의되지 않음
                bool isEnabled = !(SelectedFunction == TrigFunctionKind.Tan &&
                                   val.PointQuadrant == Quadrant.OnYAxis);

                var radVis = Pi.ToCanvas(val.NormalizedPiCoefficient, fontSize: 16, decimalPlaces: 2);
                var degVis = LaTexRenderer.Render($"({val.NormalizedDegree}^{{\\circ}})",
                                              fontSize: 14, decimalPlaces: 2);

                SpecialAngleButtons.Add(new SpecialAngleButtonVm
                {
                    RadianVisual = radVis,
                    DegreeVisual = degVis,
                    PiCoefficient = val.NormalizedPiCoefficient,
                    IsEnabled = isEnabled
                });
            }
        }

        #endregion

        #region 정보 패널 텍스트

        public string PeriodText => SelectedFunction == TrigFunctionKind.Tan
            ? "주기 = π"
            : "주기 = 2π";

        public string MaxMinText => SelectedFunction == TrigFunctionKind.Tan
            ? "최댓값/최솟값 없음 (치역: 모든 실수)"
            : "최댓값 = 1,  최솟값 = -1";

        public string AsymptoteText
        {
            get
            {
                if (SelectedFunction != TrigFunctionKind.Tan)
                    return "점근선 없음";

                var xs = new List<string>();
                // k from -10 to 10 covers asymptotes π/2 + kπ between -9.5π and 10.5π; with a
                // visible range of [-π, π] only k = -1 and 0 pass, giving "x≈-1.571,  x≈1.571".
                for (int k = -10; k <= 10; k++)
                {
                    double asymptoteX = Math.PI / 2.0 + k * Math.PI;
                    if (asymptoteX >= VisibleXStart && asymptoteX <= VisibleXEnd)
                        xs.Add($"x≈{asymptoteX:F3}");
                }

                return xs.Count > 0
                    ? string.Join(",  ", xs)
                    : "(현재 화면 범위 밖)";
            }
        }

        public string SymmetryText => SelectedFunction switch
        {
            TrigFunctionKind.Sin => "원점 대칭 (기함수): f(-x) = -f(x)",
            TrigFunctionKind.Tan => "원점 대칭 (기함수): f(-x) = -f(x)",
            TrigFunctionKind.Cos => "y축 대칭 (우함수): f(-x) = f(x)",
            _ => ""
        };

        #endregion

        #region 점근선

        public bool HasAsymptotes => SelectedFunction == TrigFunctionKind.Tan;

        /// <summary>
        /// Refreshes only the asymptote text; AsymptoteVisuals are rebuilt only through
        /// NotifyInfoPanelChanged.
        /// </summary>
        public void NotifyVisibleRangeChanged()
        {
            OnPropertyChanged(nameof(AsymptoteText));
        }

        public ObservableCollection<FrameworkElement> AsymptoteVisuals { get; } = new();

        private void RebuildAsymptoteVisuals()
        {
            AsymptoteVisuals.Clear();

            if (SelectedFunction != TrigFunctionKind.Tan)
                return;

            for (int k = -10; k <= 10; k++)
            {
                double asymptoteX = Math.PI / 2.0 + k * Math.PI;
                if (asymptoteX < VisibleXStart || asymptoteX > VisibleXEnd)
                    continue;

                // 수식: ( k + ½ ) π  → 2k+1 / 2 × π
                var t = new Rational(2 * k + 1, 2);
                var visual = LaTexRenderer.Render($"x={Pi.ToLaTeX(t)}", fontSize: 12, decimalPlaces: 1);
                AsymptoteVisuals.Add(visual);
            }
        }

        public void NotifyInfoPanelChanged()
        {
            OnPropertyChanged(nameof(PeriodText));
            OnPropertyChanged(nameof(MaxMinText));
            OnPropertyChanged(nameof(SymmetryText));
            OnPropertyChanged(nameof(AsymptoteText));
            RebuildAsymptoteVisuals();
        }

        #endregion

        // 입력된 값(도 또는 라디안)으로 각도를 선택한다
        public void SelectAngleFromValue(INumberSystem angleValue, bool isDegreeMode)
        {
            if (angleValue is null) return;

            // The value is simplified first so that a typed expression can be recognized as a
            // Rational or as a π multiple.
            INumberSystem simple = angleValue.Simplify();

            // 도 모드일 경우
            if (isDegreeMode)
            {
                if (simple is Rational r)
                {
                    // Only rational degree values are checked against the special angles; anything
                    // else is converted to radians as an approximation.
                    SpecialAngleTrigonometry special = SpecialAngleTrigonometry.FromDegree(r);
                    if (special.IsValid)
                    {
                        ApplyExactAngle(special.NormalizedPiCoefficient);
                        return;
                    }
                }
                // 일반 각도도 처리하려면 *π/180 변환
                ApplyApproxAngle(simple.ToDouble() * Math.PI / 180.0);
            }
            else
            // π 형식인지 본다
            {
                // A value that is a rational multiple of π is kept exact; any other value is used
                // directly as radians.
                if (Pi.TryGetPiCoefficient(simple, out Rational piCoeff))
                    ApplyExactAngle(piCoeff);
                else
                    // 일반 라디안
                    ApplyApproxAngle(simple.ToDouble());
            }
        }

        private void ApplyExactAngle(Rational piCoefficient)
        {
            CurrentTrig.UpdateByAngle(piCoefficient, AngleMode.PiRadian);
            // SelectedRadian keeps the coefficient as given, while button matching uses the
            // normalized coefficient because buttons store NormalizedPiCoefficient.
            SelectedRadian = piCoefficient.ToDouble() * Math.PI;
            SelectedPiCoefficient = piCoefficient;
            HasSelection = true;
            UpdateSpecialAngleSelection(Angle.NormalizeRadianPi(piCoefficient));
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ApplyApproxAngle(double radian)
        {
            CurrentTrig.UpdateByAngle(radian, AngleMode.Radian);
            SelectedRadian = radian;
            SelectedPiCoefficient = null;
            HasSelection = true;
            // Passing null clears every special-angle button, since an approximate angle matches
            // none of them.
            UpdateSpecialAngleSelection(null);   // 특수 각도 버튼 선택 모두 해제
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateSpecialAngleSelection(Rational? piCoefficient)
        {
            foreach (var btn in SpecialAngleButtons)
                btn.IsSelected = (piCoefficient is not null) && btn.PiCoefficient.Equals(piCoefficient);
        }

        #region OnSelectedFunctionChanged

        partial void OnSelectedFunctionChanged(TrigFunctionKind value)
        {
            foreach (var btn in FunctionButtons)
                btn.IsSelected = btn.Kind == value;

            OnPropertyChanged(nameof(FunctionTemplateText));
            OnPropertyChanged(nameof(FunctionName));
            OnPropertyChanged(nameof(SymmetryText));
            OnPropertyChanged(nameof(HasAsymptotes));
            OnPropertyChanged(nameof(MaxMinText));

            RebuildSpecialAngleButtons();
            // The rebuild above dropped all selections, so the previous exact angle is marked
            // again; an approximate angle leaves every button cleared.
            UpdateSpecialAngleSelection(SelectedPiCoefficient is null ? null : Angle.NormalizeRadianPi(SelectedPiCoefficient));
            NotifyInfoPanelChanged();
            // Raised last, so listeners see the rebuilt buttons, the refreshed texts and the new
            // asymptote visuals.
            FunctionChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
